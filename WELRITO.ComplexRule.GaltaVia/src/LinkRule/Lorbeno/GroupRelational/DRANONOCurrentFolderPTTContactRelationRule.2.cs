/*
 * Keeps two linked passive parameters in step with the folder, group and favourites tables they
 * are drawn from: a current folder choice (passive index 0) and a contact choice inside that
 * folder (passive index 1). AppliedPassivityParamRule is the entry point. It sorts each edit event
 * by its type and by the block or parameter it touched, then rebuilds both ranges through
 * UpdateCurrentFloderParam, UpdateTMOPTTContactParam and RefreshFolderAndGroup, in that order, and
 * finally decides which selector parameters are enabled. The order matters because the first step
 * sets the folder value and the isStaticFolderDgnaFloder flag that later steps read, and the
 * contact step refills APPOCContactDic, which ChangeSelectedFolderIndexDefaultGroupIndex reads
 * afterwards. Most parameters are located through the relation's index numbers, and the key -1
 * stands for none throughout.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// State kept between calls lives in isStaticFolderDgnaFloder and APPOCContactDic, so one
    /// instance carries results from one AppliedPassivityParamRule call into the next.
    /// </summary>
    public class DRANONOCurrentFolderPTTContactRelationRule : ComlpexRuleBase
    {
        private readonly int _staticValue;
        /// <summary>
        /// Its string form "-1" is the key of the localized None entry that each range builder adds
        /// first. It is also the value written whenever a selection is cleared or is no longer a
        /// key of its range.
        /// </summary>
        private readonly int _noneValue = -1;
        /// <summary>
        /// Param id read from each folder table's attached data in UpdateCurrentFloderParam; a
        /// value of "0" leaves that folder out of the folder range.
        /// </summary>
        private readonly int FolderVisiblity = 154;
        /// <summary>
        /// Param id read from each row of a folder table; a missing param or a value of "2" leaves
        /// that row's group out of the contact range and out of the predefined group range.
        /// </summary>
        private readonly int FolderGroupVisiblity = 233;
        /// <summary>
        /// Set by UpdateCurrentFloderParam, which resets it to false first. It becomes true when
        /// the current folder's key is found among the visible folder tables or in the Dgna folder
        /// list. UpdateTMOPTTContactParam and ChangeSelectedFolderIndexDefaultGroupIndex read it,
        /// so they must run after that method to see the current folder's state.
        /// </summary>
        private bool isStaticFolderDgnaFloder = false;
        /// <summary>
        /// Maps item index to alias for favourites entries whose source value is "4" or "5";
        /// GetFavouriteAPList fills it. A contact whose key is in here leaves the selectors
        /// unlocked in ChangeSelectedFolderIndexDefaultGroupIndex.
        /// </summary>
        Dictionary<int, string> APPOCContactDic = new Dictionary<int, string>();
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LinkProductType7;
        }
        
        public override int GetLinkType()
        {
            // The RemoteLink member is cast to int to give this rule's link type.
            return (int)(RemoteLink.当前文件夹关联模拟终端通讯录);
        }
        /// <summary>
        /// 同步选中文件夹和选中群组的界面值及可用状态
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="PTTContactParam"></param>
        private void ChangeSelectedFolderIndexDefaultGroupIndex(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, ParamBase PTTContactParam)
        {
            // Meant to run after the refresh methods. It reads isStaticFolderDgnaFloder and
            // APPOCContactDic, which they set, and copies display values from the folder and
            // contact ranges they rebuilt. Initiative index 120 is the favourites switch, 123 and
            // 125 receive the folder, and 124 receives the contact.
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            ParamBase _FavouriteSwitchBase = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            ParamBase _selectedFolderIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            ParamBase _FavouriteSelectedFolderIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 125 == x.Index).ParamId);
            ParamBase _selectedGroupIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);

            // int.Parse is evaluated first, so the contact value must be integer text here; "-1"
            // passes it. Example: contact "12" with 12 in APPOCContactDic unlocks even with the
            // switch at "1", while contact "12" not in it with the switch at "1" takes the locking
            // branch.
            if (APPOCContactDic.ContainsKey(int.Parse(PTTContactParam.Value))||PTTContactParam.Value==_noneValue.ToString()||_FavouriteSwitchBase.Value=="0")
            {
                // For a static or Dgna folder only selector 124 is re-enabled. Index 123 keeps the
                // Enable state UpdateCurrentFloderParam gave it, which is disabled when the switch
                // is "1".
                if (isStaticFolderDgnaFloder)
                {
                    _selectedGroupIndex.Enable = true;
                    return;
                }
                _selectedFolderIndex.Enable = true;
                _selectedGroupIndex.Enable = true;
            }
            else
            {
                // Locking branch: the folder's display value goes into 123 and 125 and the
                // contact's into 124. Then 123 and 124 are disabled, leaving them fixed to the
                // passive choices.
                var defaultGroupParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                _selectedFolderIndex.UiValue = defaultGroupParamBase.UiValue;
                _FavouriteSelectedFolderIndex.UiValue = defaultGroupParamBase.UiValue;
                _selectedFolderIndex.Enable = false;
                _selectedGroupIndex.UiValue = PTTContactParam.UiValue;
                _selectedGroupIndex.Enable = false;

            }
        }
        /// <summary>
        /// 计算历史记录和收藏夹的终端通讯录
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, not an empty list, when any input collection is missing or empty or
            // when there is no template. Null is also returned on the two early paths below. Event
            // handling returns a list, which is empty when the event touched none of the watched
            // blocks or parameters.
            if (initiativeParamBases == null ||
                !initiativeParamBases.Any() ||
                passivityParamBases == null ||
                !passivityParamBases.Any() ||
                relation == null ||
                template == null)
            {
                return null;
            }
            // Folder type values "32" and "34" at index 121 bypass all refreshing: the selectors
            // at 123 and 124 are enabled and nothing is returned for update.
            ParamBase folderTypeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId);
            if (folderTypeParam.Value == "32" || folderTypeParam.Value == "34")
            {
                ParamBase _CurrentFolderParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
                ParamBase _CurrentGroupParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);
                _CurrentFolderParam.Enable = true;
                _CurrentGroupParam.Enable = true;
                return null;
            }
            // Passive index 0 is the current folder and index 1 is the contact in it; the branches
            // below read or reset these two.
            ParamBase _CurrentFolderIdParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase _PTTContactParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            // No event args means first load. The folder range, contact range and favourites state
            // are rebuilt in fixed order, then the lock state is set once.
            if (args == null)
            {
                //初始化
                UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, _PTTContactParam);
                return null;
            }
            // curBlockChanged defers a full rebuild to the end of the method. Branches that
            // rebuild at once leave it false, so the two parameters are added to the result only
            // once.
            bool curBlockChanged = false;
            var returnCollection = new List<ParamBase>();
            if (args is ValueChangedArgs)
            {
                var changedArgs = args as ValueChangedArgs;

                // A change to any of initiative indexes 3, 5, 6, 110, 120, 121, 113, 122, 116, 67
                // or 151 triggers the deferred rebuild. Some of them also adjust values first, so
                // the rebuild reads the adjusted values.
                if (changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 113 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 122 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 116 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 67 == x.Index).ParamId) ||
                    changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 151 == x.Index).ParamId))
                {
                    curBlockChanged = true;

                    // A change of index 122 works out the lock state from the current contact.
                    if (changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 122 == x.Index).ParamId))
                    {
                        // This runs on the ranges left by the previous call. The deferred rebuild
                        // at the end runs it again whenever a folder is still selected.
                        ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, _PTTContactParam);
                    }

                    if (changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId))
                    {
                        // Only the contact is cleared, so the rebuild keeps the folder but starts
                        // the contact at none.
                        _PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }

                    if (changedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId))
                    {
                        // Both are cleared. The rebuild then finds folder -1, so
                        // UpdateTMOPTTContactParam leaves the contact range with only the None
                        // entry.
                        _CurrentFolderIdParam.SetRamValue(_noneValue.ToString(), false);
                        _PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }
                }
            }
            else if (args is RowValueChangedArgs)
            {
                var changedArgs = args as RowValueChangedArgs;
                // Cell edits are matched by parameter id (indexes 2, 3 and 110). The row and table
                // events below are matched by the block id of those indexes' parameters instead.
                if (changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId) ||
                    changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId) ||
                    changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId))
                {
                    curBlockChanged = true;
                }
            }
            else if (args is RowChangedArgs)
            {
                var changedArgs = args as RowChangedArgs;
                // A row change in the blocks of indexes 0, 2 or 110 defers a rebuild; other blocks
                // leave the result empty.
                if (changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId) ||
                    changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId) ||
                    changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }
            }
            else if (args is AddRowArgs)
            {
                var changedArgs = args as AddRowArgs;
                // Rows added to the blocks of indexes 2, 110 or 173 only mark the deferred
                // rebuild. Rows added to the block of index 4 are handled at once in the next
                // branch.
                if (changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId) ||
                    changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId) ||
                    changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 173 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }

                else if (changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).BlockId))
                {
                    //同一次操作从群组表增加行时，这里当前群组可能还没有修改
                    var selectedend = _PTTContactParam.UiValue;

                    // The contact's display text was captured before this rebuild because the
                    // rebuild can change which key stands for it. It is looked up again by text,
                    // not by key.
                    UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    // If the text is still in the new range, the contact takes the first key whose
                    // label matches; otherwise it becomes none. Example: contact key "7" shown as
                    // "Alpha", and the new range maps "9" to "Alpha", so the contact becomes "9".
                    // The ContainsUiValue test keeps the lookup from reaching a missing entry.
                    if (_PTTContactParam.CollectionRange != null && _PTTContactParam.CollectionRange.ContainsUiValue(selectedend))
                    {
                        _PTTContactParam.SetRamValue(_PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == selectedend).Key
                            .ToString(), false);
                    }
                    else
                    {
                        _PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }

                    // Added here directly because curBlockChanged stays false on this path.
                    returnCollection.Add(_CurrentFolderIdParam);
                    returnCollection.Add(_PTTContactParam);
                }
            }
            else if (args is BatchAddRowArgs)
            {

                var changedArgs = args as BatchAddRowArgs;

                // A batch add is handled like a single added row. Marked blocks defer the rebuild;
                // the block of index 4 rebuilds at once and restores the contact by display text.
                if (changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId) ||
                    changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId) ||
                    changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 173 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }
                else if (changedArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).BlockId))
                {
                    //同一次操作从群组表增加行时，这里当前群组可能还没有修改
                    var selectedend = _PTTContactParam.UiValue;

                    UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    if (_PTTContactParam.CollectionRange != null && _PTTContactParam.CollectionRange.ContainsUiValue(selectedend))
                    {
                        _PTTContactParam.SetRamValue(_PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == selectedend).Key
                            .ToString(), false);
                    }
                    else
                    {
                        _PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }

                    returnCollection.Add(_CurrentFolderIdParam);
                    returnCollection.Add(_PTTContactParam);
                }
            }
            else if (args is DeleteRowArgs)
            {
                var changedRowArgs = args as DeleteRowArgs;
                // Deleting from the block of index 0 rebuilds at once and restores the contact by
                // display text, as in the add-row case.
                if (changedRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))
                {

                    string selectedend = _PTTContactParam.UiValue;

                    UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    if (_PTTContactParam.CollectionRange != null && _PTTContactParam.CollectionRange.ContainsUiValue(selectedend))
                    {
                        _PTTContactParam.SetRamValue(_PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == selectedend).Key
                            .ToString(), false);
                    }
                    else
                    {
                        _PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }

                    returnCollection.Add(_CurrentFolderIdParam);
                    returnCollection.Add(_PTTContactParam);
                }
                else if (changedRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId))
                {
                    // Rows deleted from the block of index 2 may clear the contact first.
                    // DeleteDRANONOHomeFloderRow compares against the values as they stood before
                    // the rebuild.
                    this.DeleteDRANONOHomeFloderRow(_CurrentFolderIdParam, _PTTContactParam, args, relation, template);
                    curBlockChanged = true;
                }
                else
                {
                    // Row deletions from any other block still force the deferred rebuild.
                    curBlockChanged = true;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var changedRowArgs = args as BatchDeleteRowArgs;
                // A batch row deletion follows the same three cases as a single one.
                if (changedRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))
                {

                    var selectedend = _PTTContactParam.UiValue;

                    UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    if (_PTTContactParam.CollectionRange != null && _PTTContactParam.CollectionRange.ContainsUiValue(selectedend))
                    {
                        _PTTContactParam.SetRamValue(_PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == selectedend).Key
                            .ToString(), false);
                    }
                    else
                    {
                        _PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }

                    returnCollection.Add(_CurrentFolderIdParam);
                    returnCollection.Add(_PTTContactParam);
                }
                else if (changedRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId))
                {
                    this.DeleteDRANONOHomeFloderRow(_CurrentFolderIdParam, _PTTContactParam, args, relation, template);
                    curBlockChanged = true;
                }
                else
                {
                    curBlockChanged = true;
                }
            }
            else if (args is AddTableArgs)
            {
                var changedTabArgs = args as AddTableArgs;
                // Added tables in the blocks of index 2 or 110 only trigger the rebuild; added
                // tables in other blocks leave the result empty.
                if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }
                else if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }

            }
            else if (args is DeleteTableArgs)
            {
                var changedTabArgs = args as DeleteTableArgs;
                if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId))
                {
                    // The deleted folder table is checked against the current folder before the
                    // rebuild. A removed folder is set to none, and the rebuild then reduces the
                    // contact range to None.
                    this.DeleteDRANONOHomeFloderTable(_CurrentFolderIdParam, _PTTContactParam, args, relation);
                    curBlockChanged = true;
                }
                else if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }

            }
            else if (args is BatchDeleteTableArgs)
            {
                var changedTabArgs = args as BatchDeleteTableArgs;
                // A batch table deletion is handled like a single one, with the same two blocks.
                if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId))
                {
                    this.DeleteDRANONOHomeFloderTable(_CurrentFolderIdParam, _PTTContactParam, args, relation);
                    curBlockChanged = true;
                }
                else if(changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    curBlockChanged = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                var changedTabArgs = args as Table2DMoveArgs;
                if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId))
                {
                    // Moving a folder table only checks that the current folder value is still
                    // integer text. Folder keys come from each table's index-7 attached value, not
                    // from table position.
                    this.MoveDRANONOHomeFloderTable(_CurrentFolderIdParam, _PTTContactParam, args);
                    curBlockChanged = true;
                }
                else
                {
                    if (changedTabArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                    {
                        curBlockChanged = true;
                    }
                }

            }

            // Deferred rebuild in the same order as at first load. The lock step is skipped while
            // the folder is none, which leaves the selectors' Enable states as the refresh methods
            // set them.
            if (curBlockChanged)
            {
                UpdateCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateTMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                if (!_CurrentFolderIdParam.Value.Equals(_noneValue.ToString()))
                ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, _PTTContactParam);

                returnCollection.Add(_CurrentFolderIdParam);
                returnCollection.Add(_PTTContactParam);
            }
            // Holds the current folder and contact parameters when anything was refreshed, and is
            // empty otherwise.
            return returnCollection;
        }
        /// <summary>
        /// Does nothing for null args or other event types. Its only change is resetting the
        /// current folder to -1 when that value is not integer text.
        /// </summary>
        private void MoveDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args)
        {
            if (args == null)
            {
                return;
            }
            if (!(args is Table2DMoveArgs))
            {
                return;
            }
            Table2DMoveArgs changedTabArgs = args as Table2DMoveArgs;
            int _currentTableIndex = changedTabArgs.CurrentTable2dParam.TableParams.IndexOf(changedTabArgs.CurrentTable);
            int _folderIndex = 0;
            if (!int.TryParse(CurrentFolderParam.Value, out _folderIndex))
            {
                CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                return;
            }
        }
        /// <summary>
        /// Prepares a folder table that is about to be added: it either empties the table's rows or
        /// fills the index-2 value of its first row. The fill value is the first index-8 value in
        /// the block-0 table that is not already listed in the block-4 table.
        /// </summary>
        private void AddDRANONOHomeFloderTable(BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            {
                return;
            }
            if (!(args is AddTableArgs))
            {
                return;
            }
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
            TableParam folder_table = blockData.Table;
            BlockData blockData2 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 4 == e.Index).BlockId, template, false);
            List<String> variableFloderRowInex = this.GetBgGroupIndexs(blockData2.Table, relation);

            AddTableArgs addTabArgs = args as AddTableArgs;
            // No free value can exist when the block-0 table has no more rows than the block-4
            // list has entries, so the new table is emptied.
            if (folder_table.RowParams.Count <= variableFloderRowInex.Count)
            {
                addTabArgs.AddTable.RowParams.Clear();
                return;
            }
            // Equal row counts in the block-4 and block-0 tables also empty the new table.
            if (blockData2.Table.RowParams.Count == folder_table.RowParams.Count)
            {
                addTabArgs.AddTable.RowParams.Clear();
                return;
            }
            if (addTabArgs.AddTable.RowParams.Any())
            {
                RowItemParam rip = addTabArgs.AddTable.RowParams.FirstOrDefault();
                ParamBase add_detail = rip.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).ParamId);
                int staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(e => 8 == e.Index).ParamId;
                // Example: block-0 index-8 values "1", "2", "3" and a block-4 list of {"1", "3"}
                // give "2". Only the first row of the new table is filled, and the loop stops at
                // the first free value.
                for (int i = 0; i < folder_table.RowParams.Count; i++)
                {
                    ParamBase folder_detail = folder_table.RowParams[i].GetParamByParamId(staticgroupparamid);
                    if (folder_detail != null && folder_detail.Value != null)
                    {
                        if (!variableFloderRowInex.Contains(folder_detail.Value))
                        {
                            add_detail.SetRamValue(folder_detail.Value, false);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the current folder to -1 when a deleted folder table carried its key, read from the
        /// attached param at index 7, or when the folder value is not integer text. The contact is
        /// not touched here; the rebuild that follows reduces its range to None once the folder is
        /// none.
        /// </summary>
        private void DeleteDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation)
        {
            if (args == null)
            {
                return;
            } 
            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }
            int folderId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7).ParamId;
            if (args is DeleteTableArgs)
            {

                var changedTabArgs = args as DeleteTableArgs;
                int _deleteTableIndex = 0;
                ParamBase deletedParam = changedTabArgs.DeletedTable.AttachedData.FirstOrDefault(x => x.Id == folderId);
                if (!int.TryParse(CurrentFolderParam.Value, out _deleteTableIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                // The single-table case compares against the parsed number's text, so folder value
                // "05" matches a deleted key "5". The batch case below compares raw strings
                // instead.
                if (deletedParam.Value == _deleteTableIndex.ToString())
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var changedTabArgs = args as BatchDeleteTableArgs;
                int _deleteTableIndex = 0;
                if (!int.TryParse(CurrentFolderParam.Value, out _deleteTableIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                // Any one deleted table whose index-7 attached value equals the folder value
                // clears the folder. Each deleted table must carry that param, since its Value is
                // read without a null check.
                if (changedTabArgs.DeletedTables.ToList().Exists(x=>
                    x.AttachedData.FirstOrDefault(u=>u.Id== folderId).Value.Equals(CurrentFolderParam.Value)
                    ))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
        }
        /// <summary>
        /// Clears the contact to -1 when a deleted row of the current folder's table held the
        /// contact's key at index 2. Each check returns early, so a row from another folder, from a
        /// table outside the index-2 block, or without an index-2 value leaves the contact alone.
        /// </summary>
        private void DeleteDRANONOHomeFloderRow(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            {
                return;
            }

            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);
            Table2dParam folder_table_2d = blockData.Table2D;

            if (args is DeleteRowArgs)
            {
                DeleteRowArgs changedRowArgs = args as DeleteRowArgs;

                //判断删除的文件夹属不属于一个文件夹
                ParamBase deletedRowFolderId = changedRowArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 7).ParamId);
                // The deleted row's table names its folder through the attached param at index 7.
                // When that differs from the current folder, the contact cannot have been in it.
                if (deletedRowFolderId == null || deletedRowFolderId.Value == null)
                {
                    return;
                }
                if (!CurrentFolderParam.Value.Equals(deletedRowFolderId.Value))
                {
                    return;
                }
                if (!changedRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId))
                {
                    return;
                }

                ParamBase deletedRowPTTContactId = changedRowArgs.DeletedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                if (deletedRowPTTContactId == null || deletedRowPTTContactId.Value == null)
                {
                    return;
                }
                if (PTTContactParam.Value.Equals(deletedRowPTTContactId.Value))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }

                // A contact that is not integer text is cleared as well, since
                // ChangeSelectedFolderIndexDefaultGroupIndex reads the contact with int.Parse.
                int _PTTContactIndex = 0;
                if (!int.TryParse(PTTContactParam.Value, out _PTTContactIndex))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var changedRowArgs = args as BatchDeleteRowArgs;

                ParamBase deletedRowFolderId = changedRowArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 7).ParamId);
                if (deletedRowFolderId == null || deletedRowFolderId.Value == null)
                {
                    return;
                }
                if (!CurrentFolderParam.Value.Equals(deletedRowFolderId.Value))
                {
                    return;
                }
                if (!changedRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId))
                {
                    return;
                }
                int folderGroupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                // Batch form of the same test: any deleted row whose index-2 value equals the
                // contact clears it. Each deleted row must have the index-2 param.
                if (changedRowArgs.DeletedRows.ToList().Exists(p => p.GetParamByParamId(folderGroupId).Value.Equals(PTTContactParam.Value)))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                int _PTTContactIndex = 0;
                if (!int.TryParse(PTTContactParam.Value, out _PTTContactIndex))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
        }
        /// <summary>
        /// 根据收藏夹搜索当前文件夹是否在收藏夹列表中
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="folderindex"></param>
        /// <returns></returns>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template,string folderindex)
        {
            // True when some table in the favourites 2D block (the block of index 110) has an
            // index-111 attached value equal to folderindex. A table without that param counts as
            // "-1". The comparison is by exact string, so "3" and "03" differ.
            BlockData favourFolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
            for (int i = 0; i < favourFolderBlock.Table2D.TableParams.Count; i++)
            {
                List<ParamBase> attached = favourFolderBlock.Table2D.TableParams[i].AttachedData;
                ParamBase visibilityAttached = attached.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                string _fatherid = visibilityAttached == null ? _noneValue.ToString() : visibilityAttached.Value;
                if (_fatherid== folderindex)
                {
                    return  true;
                }
            }
            return false ;
        }
        /// <summary>
        /// 删除收藏夹列表下，所有属于当前一级指针号文件夹的群组
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="folderindex"></param>
        /// <param name="PTTContactParam"></param>
        private void DeleteAllFavouriteGroup( ComplexLink relation, TemplateBase template, int folderindex,ParamBase PTTContactParam)
        {
            // For each favourites table whose index-111 value equals folderindex, removes from the
            // contact range every key that a row of that table lists at index 112 with index 114
            // equal to "1". It then clears the contact. The index-111 value is read with
            // int.Parse, so it must be integer text when present.
            BlockData favourFolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
            for (int i = 0; i < favourFolderBlock.Table2D.TableParams.Count; i++)
            {
                TableParam GroupInFavourTable = favourFolderBlock.Table2D.TableParams[i];
                List<ParamBase> attached = GroupInFavourTable.AttachedData;
                ParamBase visibilityAttached = attached.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                int _fatherid = visibilityAttached == null ? _noneValue : int.Parse(visibilityAttached.Value);
                if (_fatherid== folderindex)
                {
                    if (PTTContactParam.CollectionRange != null)
                    {
                        // Works on a copy of the range and writes it back with SetRange, so the
                        // range is not changed while it is being scanned.
                        Dictionary<string, string> _collection= new Dictionary<string, string>(PTTContactParam.CollectionRange.Values);
                        int j = 0;
                        // j moves on only when the entry is kept, because removing the entry at j
                        // brings the next one to that position.
                        while (j < _collection.Count)
                        {
                            var contact = _collection.ElementAt(j);
                            //是否所有属于当前一级指针号文件夹的群组
                            if (contact.Key != _noneValue.ToString()
                                && GroupInFavourTable.RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 112).ParamId).Value.Equals(contact.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 114).ParamId).Value.Equals("1")))
                            {
                                _collection.Remove(contact.Key);
                            }
                            else
                            {
                                j++;
                            }
                        }
                        PTTContactParam.SetRange(_collection, true);
                    }
                    // The contact is cleared for every matching table, even when the range held
                    // none of that table's groups.
                    PTTContactParam.SetRamValue(_noneValue.ToString(),false);

                }
            }
        }
        #region 更新参数集合的方法
        /// <summary>
        /// 收藏夹文件夹和文件夹下群组的参数集合
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Acts only when the favourites switch is not "1". With "0" it unlocks selectors 123
            // and 124. When the current folder is itself a favourites folder, it also strips every
            // favourites folder from the folder range, clears and disables the folder and contact,
            // and removes that folder's favourites groups from the contact range. Any other switch
            // value just enables both passive parameters.
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);

            ParamBase _FavouriteSwitchBase = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            if (_FavouriteSwitchBase.Value == "1") return;

            ParamBase _FavouriteselectedFolderIndex = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            ParamBase _FavouriteselectedGroupIndex = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            ParamBase _selectedFolderIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            ParamBase _selectedGroupIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);

            if (_FavouriteSwitchBase.Value == "0")
            {
                _selectedFolderIndex.Enable = true;
                _selectedGroupIndex.Enable = true;
                int favouriteFolderIndex;
                if (!int.TryParse(_FavouriteselectedFolderIndex.Value, out favouriteFolderIndex))
                {
                    favouriteFolderIndex = _noneValue;
                }
                // Nothing more is done when no folder is chosen or its value is not integer text.
                if (favouriteFolderIndex == _noneValue) return;
                if (FavouriteFolderContains(relation, template, favouriteFolderIndex.ToString()))
                {
                    if (_FavouriteselectedFolderIndex.CollectionRange != null)
                    {
                        // Example: folder range {"-1", "2", "5"}, favourites tables with index-111
                        // values "5" and "8", and current folder "5" give the range {"-1", "2"},
                        // and the folder is set to -1.
                        Dictionary<string, string> _collection = new Dictionary<string, string>(_FavouriteselectedFolderIndex.CollectionRange.Values);
                        int i = 0;
                        // i advances only when an entry is kept, as in DeleteAllFavouriteGroup.
                        while (i < _collection.Count)
                        {
                            var _FatherFolder = _collection.ElementAt(i);
                            if (FavouriteFolderContains(relation, template, _FatherFolder.Key))
                            {
                                _collection.Remove(_FatherFolder.Key);
                            }
                            else
                            {
                                i++;
                            }
                        }
                        _FavouriteselectedFolderIndex.SetRange(_collection, true);
                    }
                    _FavouriteselectedFolderIndex.SetRamValue(_noneValue.ToString(), false);
                    _FavouriteselectedFolderIndex.Enable = false;
                    // Passes the folder index parsed earlier, because the folder parameter itself
                    // was already set to -1 above.
                    DeleteAllFavouriteGroup(relation, template, favouriteFolderIndex, _FavouriteselectedGroupIndex);
                    _FavouriteselectedGroupIndex.Enable = false;
                }
                
            }
            else
            {
                _FavouriteselectedFolderIndex.Enable= true;
                _FavouriteselectedGroupIndex.Enable = true;
            }

        }
        /// <summary>
        /// 查找文件夹的可见性是否可见
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="folderBlock"></param>
        /// <param name="FatherID"></param>
        /// <returns></returns>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            // Walks up the parent chain, where "-1" marks the top and counts as visible. Otherwise
            // it finds the folder table whose index-152 value equals FatherID. If that table's
            // index-67 value is "0" the chain is hidden; if not, the check repeats on the table's
            // index-151 parent. A parent id that no table carries counts as visible.
            if (FatherID.Value == "-1")
            {
                return true;
            }
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);
            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);

            // Example: parent "4" has visibility "1" and parent "9", and "9" has visibility "0",
            // so the result is false. The recursion relies on the parent ids not forming a loop.
            foreach (TableParam p in folderBlock.Table2D.TableParams)
            {
                //静态文件夹编号
                var curfolder = p.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId);
                //静态文件夹编号等于动态文件夹父文件夹编号
                if (curfolder.Value == FatherID.Value)
                {
                    var visibilitydefine = p.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId);
                    //如果找到了，且不可见，则返回false
                    if (visibilitydefine.Value == "0")
                    {
                        return false;
                    }
                    else
                    {

                        return CheckParentVisibility(relation, folderBlock, p.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                    }

                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the folder range from three sources in order: visible folder tables in the
        /// block of index 2, then favourites folders when the switch is "1", then the Dgna folder
        /// list. It keeps the current folder if its key survived and sets it to -1 otherwise, and
        /// it sets isStaticFolderDgnaFloder for the later steps.
        /// </summary>
        private void UpdateCurrentFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);

            Table2dParam folder_table_2d = blockData.Table2D;

            int FolderGroupId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 7).ParamId;
            ParamBase _CurrentDRANONOFolderPTTContactParam_id = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            int _folderIndex = _noneValue;
            // A folder value that is not integer text is treated as none.
            if (!int.TryParse(_CurrentDRANONOFolderPTTContactParam_id.Value, out _folderIndex))
            {
                _folderIndex = _noneValue;
            }
            // Reset on every call so a flag from an earlier folder does not carry over.
            isStaticFolderDgnaFloder = false;
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < folder_table_2d.TableParams.Count; i++)
            {
                List<ParamBase> FolderAttached = folder_table_2d.TableParams[i].AttachedData;
                // Visibility here comes from param id 154 in the table's attached data; the
                // ancestors' visibility is checked separately by CheckParentVisibility.
                ParamBase FolderVisibility = FolderAttached.FirstOrDefault(x => x.Id == FolderVisiblity);
                //过滤不可见
                if (FolderVisibility.Value.Equals("0")) continue;
                //过滤父文件夹不可见的情况
                List<ParamBase> folderjusty = blockData.Table2D.TableParams[i].AttachedData;
                ParamBase fatherid = folderjusty.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);
                if (!CheckParentVisibility(relation, blockData, fatherid)) continue;

                List<ParamBase> attached = folder_table_2d.TableParams[i].AttachedData;
                ParamBase folderpara = attached.FirstOrDefault(x => x.Id == FolderGroupId);
                // The key is the table's index-7 attached value and the label is the table's name.
                // The first table with a given key wins. A table without the param maps to "-1",
                // which None already holds, so that table is dropped.
                string key = folderpara == null ? _noneValue.ToString() : folderpara.Value;
                // Only folder-table keys and Dgna keys set the flag; a match among favourites
                // folders does not.
                if (key != _noneValue.ToString() && key == _folderIndex.ToString())
                {
                    isStaticFolderDgnaFloder = true;
                }
                if (!values.ContainsKey(key))
                {
                    values.Add(key, folder_table_2d.TableParams[i].Name);
                }

            }

            //文件夹收藏开关
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            ParamBase _FavouriteSwitchBase = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            //收藏夹文件夹
            if (_FavouriteSwitchBase.Value == "1")
            {
                BlockData favourFolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
                for (int i = 0; i < favourFolderBlock.Table2D.TableParams.Count; i++)
                {
                    string favourFolderName = favourFolderBlock.Table2D.TableParams[i].Name;
                    if (string.IsNullOrEmpty(favourFolderName)) continue;
                    List<ParamBase> favourAttached = favourFolderBlock.Table2D.TableParams[i].AttachedData;
                    // Favourites visibility is read from the attached param with the index-110
                    // param id. A missing param or a value of "0" skips the table, as does an
                    // empty name.
                    ParamBase favourVisibility = favourAttached.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                    if (favourVisibility == null || favourVisibility.Value.Equals("0")) continue;
                    List<ParamBase> favourFatherAttached = favourFolderBlock.Table2D.TableParams[i].AttachedData;
                    ParamBase favourFather = favourFatherAttached.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                    // The key is the index-111 value; a key already taken by a folder table keeps
                    // that table's name.
                    string favourKey = favourFather == null ? _noneValue.ToString() : favourFather.Value;
                    if (!values.ContainsKey(favourKey))
                    {
                        values.Add(favourKey, favourFolderName);
                    }
                }
            }
            //预定义
            Dictionary<string, string> dgnaFolders = DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template);
            foreach (KeyValuePair<string, string> dgnaFolder in dgnaFolders)
            {
                if (dgnaFolder.Key != _noneValue.ToString() && dgnaFolder.Key == _folderIndex.ToString())
                {
                    isStaticFolderDgnaFloder = true;
                }
                // Dgna keys are added with Dictionary.Add and no duplicate check, so they must not
                // repeat a key added above; Add raises ArgumentException when one does.
                values.Add(dgnaFolder.Key, dgnaFolder.Value);
            }
            // Example: current folder "6" found in none of the three sources becomes "-1", and the
            // flag stays false.
            if (!values.ContainsKey(_folderIndex.ToString()))
            {
                _folderIndex = _noneValue;
            }
            // The range is set before the value, and the value was already checked against the
            // same keys.
            _CurrentDRANONOFolderPTTContactParam_id.SetRange(values, true);
            _CurrentDRANONOFolderPTTContactParam_id.SetRamValue(_folderIndex.ToString(), false);

            ParamBase _selectedGroupIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            ParamBase _FavouriteselectedGroupIndex = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 125 == x.Index).ParamId);
            // With the switch at "1" and a folder-table or Dgna folder selected, the folder's
            // display text is copied into indexes 123 and 125 and 123 is disabled. In every other
            // case 123 is enabled and 125 is left as it was.
            if(_FavouriteSwitchBase.Value=="1"&&this.isStaticFolderDgnaFloder)
            {

                _selectedGroupIndex.UiValue = _CurrentDRANONOFolderPTTContactParam_id.UiValue;
                _FavouriteselectedGroupIndex.UiValue = _CurrentDRANONOFolderPTTContactParam_id.UiValue;

                _selectedGroupIndex.Enable = false;

            }
            else
            {
                _selectedGroupIndex.Enable = true;
            }

        }
        /// <summary>
        /// 获取分组的名称
        /// </summary>
        /// <param name="_groupBlock"></param>
        /// <param name="index"></param>
        /// <param name="aliasParamId"></param>
        /// <param name="StaticGroupIDParamId"></param>
        /// <returns></returns>
        private string GetGroupAlias(BlockData _groupBlock, int index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Returns the alias UiValue of the first row whose static-group param equals index. It
            // returns an empty string when the block, table, rows, matching row or alias param is
            // missing. Group ids are read with int.Parse, so every present id must be integer
            // text.
            string name = string.Empty;

            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return name;
            }

            RowItemParam rp = _groupBlock.Table.RowParams.FirstOrDefault(row =>
                {
                    ParamBase gid = row.GetParamByParamId(StaticGroupIDParamId);
                    return null != gid && int.Parse(gid.Value) == index;// 静态组编号 ID = 下拉参数的DB == index
                }
                );

            if (rp == null)
            {
                return name;
            }

            ParamBase groupalias = rp.GetParamByParamId(aliasParamId);
            if (groupalias != null)
            {
                name = groupalias.UiValue;
            }

            return name;

        }
        /// <summary>
        /// Lists the contacts of the favourites table named foldername as item index to alias, and
        /// rebuilds APPOCContactDic from the same rows.
        /// </summary>
        private Dictionary<int, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template, string foldername)
        {
            Dictionary<int, string> values = new Dictionary<int, string>();
            BlockData _tftsbblock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
            TableParam _LorbenoFolderTable2dParam = _tftsbblock.Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);
            if (_LorbenoFolderTable2dParam == null)
            {
                // Returns before APPOCContactDic is cleared, so earlier entries remain when no
                // table has that name.
                return values;
            }
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);

            int GroupFolderParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId;
            int StaticGroupIDParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 8 == e.Index).ParamId;
            APPOCContactDic.Clear();
            foreach (RowItemParam mid in _LorbenoFolderTable2dParam.RowParams)
            {
                ParamBase _tempItemIndex = mid.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 112).ParamId);
                int _itemIndex = 0;
                // Rows without an integer index at 112 are skipped. Rows with type "2" at index
                // 113 or source "1" at index 114 are skipped too, and the first row for each index
                // wins.
                if (_tempItemIndex == null || !int.TryParse(_tempItemIndex.Value, out _itemIndex))
                {
                    continue;
                }
                ParamBase _tempType = mid.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId);
                //过滤掉应用类型
                if (_tempType.Value.Equals("2"))
                {
                    continue;
                }
                ParamBase _tempSource = mid.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 114).ParamId);
                if (_tempSource.Value == "1" || values.ContainsKey(_itemIndex))
                {
                    continue;
                }
                ParamBase _tempAlias = mid.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 115).ParamId);
                // Sources "4" and "5" also go into APPOCContactDic. That dictionary only receives
                // keys that values takes on the next line, and values skips repeats, so this Add
                // never meets a duplicate. Example: rows (3, type "1", source "4", "X") and (3,
                // source "4", "Y") give 3 → "X" in both dictionaries.
                if (_tempSource.Value == "4"|| _tempSource.Value == "5")
                {
                    APPOCContactDic.Add(_itemIndex, _tempAlias.UiValue);
                }
                values.Add(_itemIndex, _tempAlias.UiValue);
            }
            return values;
        }
        /// <summary>
        /// Rebuilds the contact range for the current folder and keeps the contact if its key
        /// survives. When the folder is none, the range holds only None. When no folder table
        /// carries the folder's key, entries come from the favourites list (switch "1") and from
        /// the Dgna folder with the same display name; otherwise they come from the folder table's
        /// rows.
        /// </summary>
        private void UpdateTMOPTTContactParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            //当前文件夹
            ParamBase ppb_currentFolderId = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            //当前终端通讯录
            ParamBase _PTTContactSelectFolderIndex = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            int _currentFloderIndex = 0;
            // A folder value that is not integer text is written back as "-1", so later steps see
            // none.
            if (!int.TryParse(ppb_currentFolderId.Value, out _currentFloderIndex))
            {
                _currentFloderIndex = _noneValue;
                ppb_currentFolderId.SetRamValue(_noneValue.ToString(), false);
            }
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);
            Table2dParam folder_table_2d = blockData.Table2D;

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            // Negative folder keys, including -1, skip the lookup and leave only None.
            if (_currentFloderIndex >= 0)
            {
                int PTTContactFolderId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 7).ParamId;
                TableParam curfolderTable = folder_table_2d.TableParams.FirstOrDefault(r =>
                {
                    ParamBase fid = r.AttachedData.FirstOrDefault(p => p.Id == PTTContactFolderId);
                    // Folder tables are matched on their index-7 attached value with int.Parse, so
                    // every such value that is present must be integer text.
                    return null != fid && int.Parse(fid.Value) == _currentFloderIndex;
                }
            );

                //当前文件夹数据表
                BlockData blockData1 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);

                TableParam folder_table = blockData1.Table;
                //当前文件夹静态群组
                BlockData blockData2 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 4 == e.Index).BlockId, template, false);
                // Values listed at index 4 in the block-4 table are excluded from the contact
                // range further down.
                List<String> variableFloderRowInex = this.GetBgGroupIndexs(blockData2.Table, relation);
                int StaticGroupIDParamId = relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).ParamId;

                // No folder table carries this key, so the folder came from favourites or from the
                // Dgna list.
                if (curfolderTable == null)
                {
                    //文件夹收藏开关
                    InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                    ParamBase _FavouriteSwitchBase = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                    if (_FavouriteSwitchBase.Value == "1")
                    {
                        // Favourites are found by comparing the folder's UiValue with favourites
                        // table names. This call also refills APPOCContactDic.
                        var list = GetFavouriteAPList(relation, template, ppb_currentFolderId.UiValue).ToList();
                        // Entries already present, starting with None, are not replaced.
                        list.ForEach(pair => { if (!values.ContainsKey(pair.Key.ToString())) values.Add(pair.Key.ToString(), pair.Value); });
                    }

                    TableParam folder_grouptable = TemplateHelper.Instance.GetTable(template, DgnaFloderHelper.DgnaGroupBlockId);
                    Dictionary<string, string> groupnames = DgnaFloderHelper.Instance.GetDGNAGroupNames(folder_grouptable);
                    BlockData folderListData = BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template, false);
                    var folder = folderListData.Table2D.TableParams.FirstOrDefault(x => x.Name == ppb_currentFolderId.UiValue);
                    if (folder != null)
                    {
                        foreach (var row in folder.RowParams)
                        {
                            var i = row.GetParamByParamId(DgnaFloderHelper.DgnaGroupIndexParamId);
                            if (i != null)
                            {
                                // Any failure here, such as a repeated key or an index missing
                                // from groupnames, is caught, and that row is skipped.
                                try
                                {
                                    values.Add(i.Value, groupnames[i.Value]);
                                }
                                catch
                                {
                                }
                            }

                        }

                    }
                }
                else
                {
                    // Each row of the folder table offers its index-2 value as a contact key. The
                    // row is left out when its param 233 is missing or "2", or when the value
                    // appears in the block-4 list.
                    foreach (RowItemParam r in curfolderTable.RowParams)
                    {

                        //过滤静态组
                        ParamBase indexParam = r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                        if (indexParam == null || indexParam.Value == null)
                        {
                            continue;
                        }
                        ParamBase _ParamEnable = r.GetParamByParamId(FolderGroupVisiblity);
                        
                        //过滤索引不可见的
                        if (_ParamEnable == null || _ParamEnable.Value.Equals("2"))
                        {
                            continue;
                        }
                        if (variableFloderRowInex.Contains(indexParam.Value))
                        {
                            continue;
                        }

                        // A row found in the block-0 table takes its label from that row's index-0
                        // UiValue and its key from its index-8 value. A row not found there falls
                        // back to the Dgna group table.
                        var groupRow = folder_table.RowParams.FirstOrDefault(row =>
                        {
                            ParamBase gid = row.GetParamByParamId(StaticGroupIDParamId);
                            return null != gid && gid.Value == indexParam.Value; //静态组编号 ID = 当前组数据的（DB）
                        }
                            );
                        if (groupRow == null)
                        {
                            TableParam folder_table1 = TemplateHelper.Instance.GetTable(template, DgnaFloderHelper.DgnaGroupBlockId);
                            Dictionary<string, string> groupnames = DgnaFloderHelper.Instance.GetDGNAGroupNames(folder_table1);
                            RowItemParam dgnaRow = folder_table1.RowParams.FirstOrDefault(dr =>
                            {
                                ParamBase dgnaGroupId = dr.GetParamByParamId(DgnaFloderHelper.TMODGNAGroupID);
                                return null != dgnaGroupId && dgnaGroupId.Value == indexParam.Value;
                            });
                            // The Dgna group name is read with the indexer, so groupnames must
                            // hold that id; the indexer raises KeyNotFoundException otherwise.
                            if (dgnaRow != null && !values.ContainsKey(indexParam.Value))
                            {
                                values.Add(indexParam.Value, groupnames[indexParam.Value]);
                            }

                        }
                        else
                        {
                            ParamBase gidParam = groupRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => 0 == y.Index).ParamId);
                            if (gidParam != null)
                            {
                                ParamBase v8cparam = groupRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => 8 == y.Index).ParamId);
                                // Example: folder row index-2 "7" matches a block-0 row whose
                                // index-8 value is "7" and whose index-0 param shows "Team", so
                                // the range gets "7" → "Team".
                                string groupToken = v8cparam == null ? _noneValue.ToString() : v8cparam.Value;
                                if (!values.ContainsKey(groupToken))
                                {
                                    values.Add(groupToken, gidParam.UiValue);
                                }

                            }
                        }
                    }
                }
            }
            // The range is replaced before the contact value is checked against it.
            _PTTContactSelectFolderIndex.SetRange(values, true);
            // With no folder the contact is always cleared. Otherwise the existing value is kept
            // only when it is a key of the new range, and a null value counts as none.
            if (ppb_currentFolderId.Value.Equals(_noneValue.ToString()))
            {
                _PTTContactSelectFolderIndex.SetRamValue(_noneValue.ToString(), false);
            }
            else
            {
                string _presetIndex = _PTTContactSelectFolderIndex.Value;
                if (_presetIndex == null)
                {
                    _presetIndex = _noneValue.ToString();
                }
                if (!values.ContainsKey(_presetIndex))
                {
                    _presetIndex = _noneValue.ToString();
                }
                _PTTContactSelectFolderIndex.SetRamValue(_presetIndex.ToString(), false);
            }

            // When the contact ends up none outside a static or Dgna folder, selectors 123 and 124
            // are re-enabled; in other cases their Enable state is left to the other steps.
            if (_PTTContactSelectFolderIndex.Value == _noneValue.ToString()&&!isStaticFolderDgnaFloder)
            {
                ParamBase StaticGroupParamToken = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
                ParamBase StaticFolderParamToken = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);
                StaticGroupParamToken.Enable = true;
                StaticFolderParamToken.Enable = true;
            }

        }
        /// <summary>
        /// Builds the range of the passive index-1 param held in folder_table's attached data. Each
        /// row whose index-2 value is an integer matching a block-0 row's index-8 value gives one
        /// entry. Rows whose param 233 is missing or "2" are skipped, as are block-0 rows without
        /// an index-0 param.
        /// </summary>
        private void UpdateFloderPreDefaultGroupParam(TableParam folder_table, ComplexLink relation, TemplateBase template)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
            TableParam variableGroup_table = blockData.Table;

            int staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).ParamId;

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < folder_table.RowParams.Count; i++)
            {
                ParamBase folder_detail = folder_table.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                if (folder_detail != null)
                {
                    int index = 0;
                    if (!int.TryParse(folder_detail.Value, out index))
                    {
                        continue;
                    }
                    RowItemParam rip = variableGroup_table.RowParams.FirstOrDefault(row =>
                        {
                            ParamBase gid = row.GetParamByParamId(staticgroupparamid);
                            // int.Parse here requires every present index-8 value in the block-0
                            // table to be integer text.
                            return null != gid && int.Parse(gid.Value) == index;
                        }
                        );
                    if (rip != null)
                    {
                        ParamBase VisibilityParam = folder_table.RowParams[i].GetParamByParamId(FolderGroupVisiblity);
                        if (VisibilityParam == null || VisibilityParam.Value.Equals("2"))
                        {
                            continue;
                        }
                        ParamBase _ParamEnable = rip.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                        if (_ParamEnable == null)
                        {
                            continue;
                        }
                        ParamBase v8cparam = rip.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 8 == x.Index).ParamId);
                        // The label is the block-0 row's index-0 UiValue and the key its index-8
                        // value; the first row per key wins.
                        string key = v8cparam == null ? _noneValue.ToString() : v8cparam.Value;
                        if (!values.ContainsKey(key))
                        {
                            values.Add(key, _ParamEnable.UiValue);
                        }
                    }
                }
            }
            // The target param must be present in folder_table's attached data, since SetRange is
            // called on it directly.
            ParamBase _FolderGroupListParamBase = folder_table.AttachedData.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
            _FolderGroupListParamBase.SetRange(values, true);

        }
        /// <summary>
        /// 获取同一文件类型数据表，需要在群组（总表)确实存在的组
        /// </summary>
        /// <param name="bgGroupTable"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        private List<String> GetBgGroupIndexs(TableParam bgGroupTable, ComplexLink relation)
        {
            // Collects the index-4 value of every row in bgGroupTable, skipping rows without it.
            // Duplicates are kept and the order follows the rows, and the list is empty when the
            // table or relation is null. Callers use the list to exclude those values.
            List<String> groupIndexs = new List<string>();
            if (bgGroupTable == null || relation == null)
            {
                return groupIndexs;
            }
            foreach (RowItemParam mid in bgGroupTable.RowParams)
            {
                ParamBase _ParamEnable = mid.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                if (_ParamEnable == null || _ParamEnable.Value == null)
                {
                    continue;
                }
                groupIndexs.Add(_ParamEnable.Value);
            }
            return groupIndexs;
        }
        #endregion
    }
}
