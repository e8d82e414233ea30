/*
 * Keeps two selections valid while folders, groups and favourite folders change: the initiative
 * home folder param and the passive group param, whose choice lists and values are rewritten in
 * place. AppliedPassivityParamRule works out from the event args and the relation's block and
 * param ids whether an event concerns these blocks. For some deletes, moves and added folder
 * tables it first runs a targeted reset, then rebuilds in a fixed order. UpdateDMOHomeFloderParam
 * builds the folder list, UpdateDMOHomeGroupParam builds the group list for the folder left
 * selected, and RefreshFolderAndGroup then strips favourite folders and their groups when the
 * favourite switch is "0". Block data is fetched from the template through BlockDataFactory on
 * each call, and -1 is the None key and fallback value throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRuleBase;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// Keeps the home folder choice (initiative HomeFolderParam) and the home group choice (passive
    /// DRANONOHomeFloderParam) consistent with the folder, group and favourite blocks.
    /// </summary>
    public class DMOHomeParamRule : ComlpexRuleBase
    {
        /// <summary>
        /// -1 is the key of the "None" entry put first in every choice list built here, and the
        /// value a selection falls back to when it is non-numeric or no longer offered;
        /// CheckParentVisibility also compares against its string form "-1".
        /// </summary>
        private readonly int _noneValue = -1;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.DMOHomeParamRule;
        }
        /// <summary>
        /// Returns null at once when either param collection is null or empty, or when the relation
        /// or template is null. With no args it rebuilds unconditionally. Otherwise the args type
        /// and the block or param it names decide whether the event concerns this rule; some events
        /// get a targeted fix first, and a related event ends with the same three-step rebuild.
        /// Params are changed in place, and every path returns null.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || initiativeParamBases.Any() == false || passivityParamBases == null || passivityParamBases.Any() == false || relation == null || template == null)
            { return null; }

            if (args == null)
            {
                // Order matters: the folder list is rebuilt first because the group list is
                // derived from the home folder value it leaves behind, and RefreshFolderAndGroup
                // then prunes what both updates just built.
                UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                return null;
            }
            // Set by each branch whose event touches a watched block or param; the shared rebuild
            // at the end runs only when it is true.
            bool isRelatedEvent = false;
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs source = args as ValueChangedArgs;
                // For each listed InitiativeIndex the relation entry is looked up first and its
                // ParamId compared with the changed param's Id; a match with any of the eight
                // entries counts as related.
                if (source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FavouriteDO) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFolderParam) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FavouriteFolderSwitch) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavourite) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavouriteSwitch) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FavouriteAPGType) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.DODeviceParam) == x.Index)).ParamId)
                    || source.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FavouriteFolderParentFolderID) == x.Index)).ParamId))
                { isRelatedEvent = true; }
            }
            else if (args is RowChangedArgs)
            {
                RowChangedArgs source = args as RowChangedArgs;
                // Row edits in the block of the HomeGroupParam, FavouriteDO or HomeFavourite entry
                // trigger the rebuild without a targeted fix.
                if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)(InitiativeIndex.HomeGroupParam)).BlockId)
                    || source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FavouriteDO) == x.Index)).BlockId)
                    || source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavourite) == x.Index)).BlockId))
                { isRelatedEvent = true; }
            }
            else if (args is AddRowArgs)
            {
                AddRowArgs source = args as AddRowArgs;
                // The folder block is matched through the table that received the row, while the
                // favourite block is matched through the added row's own BlockID.
                if ((source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FolderGroupParam) == x.Index)).BlockId))
                    || source.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavourite) == x.Index)).BlockId))
                { isRelatedEvent = true; }
            }
            else if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs source = args as BatchAddRowArgs;
                // A batch add only triggers the rebuild; no targeted fix runs before it.
                if ((source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.FolderGroupParam) == x.Index)).BlockId))
                    || source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavourite) == x.Index)).BlockId))
                { isRelatedEvent = true; }
            }
            else if (args is DeleteRowArgs)
            {
                DeleteRowArgs source = args as DeleteRowArgs;
                // Deleting group rows rebuilds and restores the selection inside this branch and
                // leaves isRelatedEvent false, so the rebuild is not repeated at the end.
                if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)(InitiativeIndex.HomeGroupParam)).BlockId))
                {
                    // Capture the group choice's display text before the lists are rebuilt. After
                    // the refresh, the selection is restored by matching that text, not the old
                    // key. For example, if the entry shown as "Ops" is keyed 3 in the rebuilt
                    // list, the value becomes 3. If the text is no longer offered, it falls back
                    // to -1. Here the passive DRANONOHomeFloderParam is the list that
                    // UpdateDMOHomeGroupParam fills with groups.
                    ParamBase currentHomeFloderParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    string value = currentHomeFloderParamEntity.UiValue;
                    UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    // ContainsUiValue matches display texts, and the first key whose text equals
                    // the captured one is written, so when two entries share a text the one met
                    // first in the range wins.
                    if ((currentHomeFloderParamEntity.CollectionRange != null) && (currentHomeFloderParamEntity.CollectionRange.ContainsUiValue(value)))
                    { currentHomeFloderParamEntity.SetRamValue((currentHomeFloderParamEntity.CollectionRange.Values.FirstOrDefault(p => p.Value == value).Key).ToString(), false); }
                    else
                    { currentHomeFloderParamEntity.SetRamValue(_noneValue.ToString(), false); }
                }
                else if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.FolderGroupParam) == x.Index).BlockId))
                {
                    // The initiative home folder choice is passed as homeFloderParam and the
                    // passive group choice as homeGroupParam.
                    ParamBase sourceParamEntity = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFolderParam) == x.Index).ParamId);
                    ParamBase targetParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    DeleteDRANONOHomeFloderRow(sourceParamEntity, targetParamEntity, args, relation, template);
                    isRelatedEvent = true;
                }
                else if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavourite) == x.Index)).BlockId))
                {
                    isRelatedEvent = true;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs source = args as BatchDeleteRowArgs;
                if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)(InitiativeIndex.HomeGroupParam)).BlockId))
                {
                    // Same capture, rebuild and restore-by-text as the single-row delete, applied
                    // when several group rows are removed at once.
                    ParamBase currentHomeFloderParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    string value = currentHomeFloderParamEntity.UiValue;
                    UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if ((currentHomeFloderParamEntity.CollectionRange != null) && (currentHomeFloderParamEntity.CollectionRange.ContainsUiValue(value)))
                    { currentHomeFloderParamEntity.SetRamValue((currentHomeFloderParamEntity.CollectionRange.Values.FirstOrDefault(p => p.Value == value).Key).ToString(), false); }
                    else
                    { currentHomeFloderParamEntity.SetRamValue(_noneValue.ToString(), false); }
                }
                else if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.FolderGroupParam) == x.Index).BlockId))
                {
                    // Same targeted check as the single-row delete; DeleteDRANONOHomeFloderRow
                    // handles both arg types.
                    ParamBase sourceParamEntity = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFolderParam) == x.Index).ParamId);
                    ParamBase targetParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    DeleteDRANONOHomeFloderRow(sourceParamEntity, targetParamEntity, args, relation, template);
                    isRelatedEvent = true;
                }
                else if (source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => ((int)(InitiativeIndex.HomeFavourite) == x.Index)).BlockId))
                {
                    isRelatedEvent = true;
                }
            }
            else if (args is AddTableArgs)
            {
                AddTableArgs source = args as AddTableArgs;
                if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.FolderGroupParam) == x.Index).BlockId))
                {
                    // A new folder table gets its first row pointed at the first group before the
                    // rebuild; see AddDRANONOHomeFloderTable.
                    AddDRANONOHomeFloderTable(args, relation, template);
                    isRelatedEvent = true;
                }
                else if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFavourite) == x.Index).BlockId))
                {
                    isRelatedEvent = true;
                }
            }
            else if (args is DeleteTableArgs)
            {
                DeleteTableArgs source = args as DeleteTableArgs;
                if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.FolderGroupParam) == x.Index).BlockId))
                {
                    // A deleted folder table may be the home folder, so the home folder is cleared
                    // on a StaticFolderID match before the rebuild checks whatever value remains.
                    ParamBase sourceHomGroupParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFolderParam) == x.Index).ParamId);
                    ParamBase targetHomeFloderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    DeleteDRANONOHomeFloderTable(sourceHomGroupParam, targetHomeFloderParam, args, relation);
                    isRelatedEvent = true;
                }
                else if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFavourite) == x.Index).BlockId))
                {
                    isRelatedEvent = true;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs source = args as BatchDeleteTableArgs;
                if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.FolderGroupParam) == x.Index).BlockId))
                {
                    // Batch form of the table delete; any deleted table carrying the home folder's
                    // StaticFolderID clears it.
                    ParamBase sourceHomGroupParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFolderParam) == x.Index).ParamId);
                    ParamBase targetHomeFloderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    DeleteDRANONOHomeFloderTable(sourceHomGroupParam, targetHomeFloderParam, args, relation);
                    isRelatedEvent = true;
                }
                else if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFavourite) == x.Index).BlockId))
                {
                    isRelatedEvent = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                Table2DMoveArgs source = args as Table2DMoveArgs;
                if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.FolderGroupParam) == x.Index).BlockId))
                {
                    ParamBase sourceHomGroupParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFolderParam) == x.Index).ParamId);
                    ParamBase targetHomeFloderParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                    // After the move the rebuild re-reads the folder tables, so the folder list is
                    // built from them again.
                    MoveDRANONOHomeFloderTable(sourceHomGroupParam, targetHomeFloderParam, args);
                    isRelatedEvent = true;
                }
                else if (source.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => (int)(InitiativeIndex.HomeFavourite) == x.Index).BlockId))
                {
                    isRelatedEvent = true;
                }
            }
            if (isRelatedEvent)
            {
                UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
            }
            return null;
        }

        /// <summary>
        /// The home folder value is a static folder id, which a move does not change, so it is
        /// left as is. A value that is not a number is reset to -1.
        /// </summary>
        private void MoveDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args)
        {
            // Only Table2DMoveArgs are handled; any other args leave the param untouched.
            if (args == null)
            { return; }
            if (!(args is Table2DMoveArgs))
            { return; }
            int currentFloderIndex = 0;
            if (!int.TryParse(homeFloderParam.Value, out currentFloderIndex))
            {
                homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                return;
            }
        }
        /// <summary>
        /// A folder table was deleted. If the home folder value equals the deleted table's (or any
        /// of the batch tables') StaticFolderID, it is cleared to -1, and a non-numeric value is
        /// also cleared. Other values are left for UpdateDMOHomeFloderParam to check against the
        /// rebuilt list.
        /// </summary>
        private void DeleteDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, ComplexLink relation)
        {
            if (args == null)
            { return; }
            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            { return; }
            if (args is DeleteTableArgs)
            {
                DeleteTableArgs source = args as DeleteTableArgs;
                int currentFloderIndex = 0;
                // A non-numeric home folder cannot be compared with any id, so it is cleared
                // before the deleted table is inspected.
                if (!int.TryParse(homeFloderParam.Value, out currentFloderIndex))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                else if (source.DeletedTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.StaticFolderID)).ParamId && int.Parse(p.Value) == currentFloderIndex))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs source = args as BatchDeleteTableArgs;
                int currentFloderIndex = 0;
                if (!int.TryParse(homeFloderParam.Value, out currentFloderIndex))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                else if (source.DeletedTables.Any(t => t.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.StaticFolderID)).ParamId && int.Parse(p.Value) == currentFloderIndex)))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
        }
        /// <summary>
        /// Reads the table of the HomeGroupParam block. When that has no rows, the new folder table
        /// is emptied so it references no group. Otherwise the FolderGroupParam value in the new
        /// table's first row is set to the StaticGroupID value of the first group row; if the first
        /// group has StaticGroupID 5, the new folder's first row refers to group 5. Later rows of
        /// the new table are not touched.
        /// </summary>
        private void AddDRANONOHomeFloderTable(BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            { return; }
            if (!(args is AddTableArgs))
            { return; }
            TableParam groupTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)InitiativeIndex.HomeGroupParam).BlockId, template, false).Table;
            AddTableArgs source = args as AddTableArgs;
            if (!groupTable.RowParams.Any())
            {
                source.AddTable.RowParams.Clear();
                return;
            }
            // An added table with no rows is left as it is.
            if (source.AddTable.RowParams.Any())
            {
                source.AddTable.RowParams.FirstOrDefault().GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.FolderGroupParam) == e.Index).ParamId)
                    .SetRamValue(groupTable.RowParams.FirstOrDefault().GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.StaticGroupID) == e.Index).ParamId).Value, false);
            }
        }
        /// <summary>
        /// Resets the home group choice after rows leave a folder table, but only when the home
        /// folder value, compared as text, equals that table's position among the folder block's
        /// tables. A home group equal to a deleted row index becomes -1, and a non-numeric one is
        /// reset too; any other value is left for UpdateDMOHomeGroupParam to check. Example: home
        /// folder "2", the table at position 2 loses row 4, home group "4" becomes -1.
        /// </summary>
        private void DeleteDRANONOHomeFloderRow(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            { return; }
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            { return; }
            Table2dParam folderTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.FolderGroupParam) == e.Index).BlockId, template, false).Table2D;
            if (args is DeleteRowArgs)
            {
                DeleteRowArgs source = args as DeleteRowArgs;
                // IndexOf gives -1 when the table is not one of the folder block's tables, which
                // ends the method.
                int modifyFolderIndex = folderTable.TableParams.IndexOf(source.CurrentTable);
                if ((modifyFolderIndex < 0) || !(homeFloderParam.Value.Equals(modifyFolderIndex.ToString())))
                { return; }
                if (!source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.FolderGroupParam) == e.Index).BlockId))
                { return; }
                if (homeGroupParam.Value.Equals(source.DeletedIndex.ToString()))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                int groupIndex = 0;
                if (!int.TryParse(homeGroupParam.Value, out groupIndex))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs source = args as BatchDeleteRowArgs;
                int modifyFolderIndex = folderTable.TableParams.IndexOf(source.CurrentTable);
                if ((modifyFolderIndex < 0) || !(homeFloderParam.Value.Equals(modifyFolderIndex.ToString())))
                { return; }
                if (!source.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.FolderGroupParam) == e.Index).BlockId))
                { return; }
                // Any deleted index equal to the home group as text resets it; deleting rows 1, 3
                // and 6 resets a home group of "3".
                if ((source.DeletedIndexs.ToList().Exists(p => homeGroupParam.Value.Equals(p.ToString()))))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                int groupIndex = 0;
                if (!int.TryParse(homeGroupParam.Value, out groupIndex))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
        }
        /// <summary>
        /// Reports whether any table of the HomeFavourite block has a FavouriteFolderID equal to
        /// folderindex. A table without that attachment counts as -1, so passing -1 would match
        /// such tables; both callers in RefreshFolderAndGroup skip -1 before asking.
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, int folderindex)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeIndex.HomeFavourite).BlockId, template, false);
            for (int i = 0; i < blockData.Table2D.TableParams.Count; i++)
            {
                ParamBase data = blockData.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.FavouriteFolderID).ParamId);
                if ((data == null ? _noneValue : int.Parse(data.Value)) == folderindex)
                { return true; }
            }
            return false;
        }
        /// <summary>
        /// For every favourite table whose FavouriteFolderID equals folderindex, removes from
        /// homeGroupParam's choices each non-None key that some row of that table names in
        /// FavouriteGroupParam with FavouriteAPName "0", then sets the group to -1. The reset
        /// happens for a matching table even when the param has no range; when no table matches,
        /// nothing changes.
        /// </summary>
        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase homeGroupParam)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeIndex.HomeFavourite).BlockId, template, false);
            for (int i = 0; i < blockData.Table2D.TableParams.Count; i++)
            {
                TableParam row = blockData.Table2D.TableParams[i];
                ParamBase data = row.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.FavouriteFolderID).ParamId);
                if ((data == null ? _noneValue : int.Parse(data.Value)) == folderindex)
                {
                    if (homeGroupParam.CollectionRange != null)
                    {
                        // Works on a copy of the range so entries can be removed while scanning,
                        // then installs the copy with SetRange.
                        Dictionary<string, string> groupdict = new Dictionary<string, string>(homeGroupParam.CollectionRange.Values);
                        // j advances only when the entry at j is kept; after a removal the same
                        // position is read again so the entry now there is not skipped.
                        for (int j = 0; j < groupdict.Count; )
                        {
                            var c = groupdict.ElementAt(j);
                            if ((c.Key != _noneValue.ToString()) && (row.RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.FavouriteGroupParam).ParamId).Value.Equals(c.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.FavouriteAPName).ParamId).Value.Equals("0"))))
                            { groupdict.Remove(c.Key); }
                            else { j++; }
                        }
                        homeGroupParam.SetRange(groupdict, true);
                    }
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
        }
        /// <summary>
        /// Runs last in each rebuild. With HomeFavouriteSwitch "1" it does nothing. With "0" and a
        /// home folder id that some favourite table carries as FavouriteFolderID, it removes every
        /// favourite folder id from the home folder choices, sets the home folder to -1 and strips
        /// that folder's favourite groups from the group choice. Example: switch "0", home folder
        /// 12 and favourite tables with ids 12 and 14 remove keys 12 and 14 and reset the folder.
        /// </summary>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)(InitiativeIndex.HomeFavouriteSwitch));
            if (initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId).Value == "1")
            {
                return;
            }
            else if (initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)InitiativeIndex.HomeFavouriteSwitch == x.Index).ParamId).Value == "0")
            {
                ParamBase currentHomeFloderParamEntity = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)InitiativeIndex.HomeFolderParam == x.Index).ParamId);
                ParamBase targetParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
                int folderid = _noneValue;
                // A non-numeric folder and -1 both end the method without changes, as does any
                // switch value other than "0" or "1".
                if (!int.TryParse(currentHomeFloderParamEntity.Value, out folderid))
                {
                    folderid = _noneValue;
                }
                if (folderid == _noneValue)
                {
                    return;
                }
                if (FavouriteFolderContains(relation, template, folderid))
                {
                    if (currentHomeFloderParamEntity.CollectionRange != null)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>(currentHomeFloderParamEntity.CollectionRange.Values);
                        for (int i = 0; i < dict.Count;)
                        {
                            var c = dict.ElementAt(i);
                            // Every non-None key in the folder range must parse as an integer
                            // here, since each is passed through int.Parse.
                            if ((c.Key != _noneValue.ToString()) && FavouriteFolderContains(relation, template, int.Parse(c.Key)))
                            { dict.Remove(c.Key); }
                            else { i++; }
                        }
                        currentHomeFloderParamEntity.SetRange(dict, true);
                    }
                    // The folder is cleared after its range is pruned, and the group param is
                    // cleaned with the folder id read before the clear.
                    currentHomeFloderParamEntity.SetRamValue(_noneValue.ToString(), false);
                    DeleteAllFavouriteGroup(relation, template, folderid, targetParamEntity);
                }
            }
        }
        /// <summary>
        /// Walks up the folder tree from FatherID, where "-1" means the top is reached and the
        /// folder is visible. The folder whose FolderSelfID equals FatherID's value is found; if
        /// its FavouriteSwitch is "0" the result is false, otherwise the walk continues with that
        /// folder's FavouriteFolderParentFolderID. A parent id matching no folder counts as
        /// visible. Example: C under B under A, with A's switch "0": checking C visits B, then A,
        /// and returns false.
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            if (FatherID.Value == "-1")
            {
                return true;
            }
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)(InitiativeIndex.FavouriteSwitch));
            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)(InitiativeIndex.FavouriteFolderParentFolderID));
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)(InitiativeIndex.FolderSelfID));
            foreach (TableParam t2d in folderBlock.Table2D.TableParams)
            {
                // Ids are compared here as strings, so "07" and "7" do not match.
                if (t2d.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId).Value == FatherID.Value)
                {
                    if (t2d.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId).Value == "0")
                    { return false; }
                    return CheckParentVisibility(relation, folderBlock, t2d.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the home folder choices and checks the home folder value against them. Keys are
        /// StaticFolderID values and labels are table names, with "-1" mapped first to the
        /// localized "None". A folder table is offered unless its FavouriteFolderSwitch is "0" or
        /// CheckParentVisibility finds a hidden ancestor. When HomeFavouriteSwitch is "1",
        /// favourite tables are added after the static folders. A current value that is not a key
        /// ends as -1.
        /// </summary>
        private void UpdateDMOHomeFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.FolderGroupParam) == e.Index).BlockId, template, false);
            Table2dParam folderTable = folderBlock.Table2D;
            // Holds the ParamId of the StaticFolderID entry, whose attached value is used as each
            // folder's key.
            int favouriteFolderParam = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.StaticFolderID)).ParamId;
            ParamBase currentHomeFloderParamEntity = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)InitiativeIndex.HomeFolderParam == x.Index).ParamId);
            ParamBase targetHomeFloderParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
            Dictionary<string, string> allFolders = new Dictionary<string, string>();
            allFolders.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < folderTable.TableParams.Count; i++)
            {
                // Every folder table must carry a FavouriteFolderSwitch attachment, since its
                // value is read without a null check; "0" keeps the folder out of the list.
                if (!folderTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.FavouriteFolderSwitch)).ParamId).Value.Equals("0"))
                {
                    ParamBase folderParam = folderBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.FavouriteFolderParentFolderID).ParamId);
                    if (CheckParentVisibility(relation, folderBlock, folderParam))
                    {
                        ParamBase folderid = folderTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == favouriteFolderParam);
                        // A table without a StaticFolderID attachment maps to -1, which is already
                        // the None key and so adds nothing; for duplicate ids the first table's
                        // name is kept.
                        int id = (folderid == null) ? _noneValue : int.Parse(folderid.Value);
                        if (!allFolders.ContainsKey(id.ToString()))
                            allFolders.Add(id.ToString(), folderTable.TableParams[i].Name);
                    }
                }
            }
            int folderIndex;
            // Parsed before the favourite folders are added and checked against the finished list
            // at the end. Example: static folders 10 "Lobby" and 11 "Hall", Hall's switch "0",
            // home value "11": the choices are None and Lobby and the value becomes -1.
            if (!int.TryParse(currentHomeFloderParamEntity.Value, out folderIndex))
            { folderIndex = _noneValue; }
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)(InitiativeIndex.HomeFavouriteSwitch));
            // Favourite folders are offered only while HomeFavouriteSwitch is "1"; static folders
            // were added first, so a favourite with the same id does not replace the static
            // folder's name.
            if (initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId).Value == "1")
            {
                BlockData favouriteBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.HomeFavourite)).BlockId, template, false);
                for (int i = 0; i < favouriteBlock.Table2D.TableParams.Count; i++)
                {
                    string folderName = favouriteBlock.Table2D.TableParams[i].Name;
                    if (!String.IsNullOrEmpty(folderName))
                    {
                        // A favourite table is offered when it has a non-empty name and an
                        // attachment whose Id is the HomeFavourite ParamId and whose value is not
                        // "0"; its key is FavouriteFolderID, or -1 when that is missing.
                        ParamBase param = favouriteBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.HomeFavourite).ParamId);
                        if (param != null && !param.Value.Equals("0"))
                        {
                            ParamBase folderid = favouriteBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == (int)InitiativeIndex.FavouriteFolderID).ParamId);
                            int id = (folderid == null) ? _noneValue : int.Parse(folderid.Value);
                            if (!allFolders.ContainsKey(id.ToString()))
                                allFolders.Add(id.ToString(), folderName);
                        }
                    }
                }
            }
            if (!allFolders.ContainsKey(folderIndex.ToString()))
            {
                folderIndex = _noneValue;
            }
            // The range is replaced before the value is written, so the value set is one of the
            // keys just offered.
            currentHomeFloderParamEntity.SetRange(allFolders, true);
            currentHomeFloderParamEntity.SetRamValue(folderIndex.ToString(), false);
        }
        /// <summary>
        /// Finds the first group row whose StaticGroupID parses to index and returns the UiValue of
        /// its aliasParamId param. An empty string comes back when the block, table or rows are
        /// missing, no row matches, or the row lacks the alias param; GetFavouriteAPList treats
        /// empty as no group.
        /// </summary>
        private string GetGroupAlias(BlockData _groupBlock, int index, int aliasParamId, int StaticGroupIDParamId)
        {
            string groupName = string.Empty;
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return groupName;
            }
            RowItemParam rowItemParam = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                var param = row.GetParamByParamId(StaticGroupIDParamId);
                return param != null && int.Parse(param.Value) == index;
            });
            if (rowItemParam == null)
            {
                return groupName;
            }
            ParamBase p = rowItemParam.GetParamByParamId(aliasParamId);
            if (p != null)
            {
                groupName = p.UiValue;
            }
            return groupName;
        }
        /// <summary>
        /// Lists the groups offered for a favourite folder chosen as home folder, found by table
        /// name in the HomeFavourite block. A row counts only if its FavouriteGroupParam holds a
        /// number and its FavouriteAPGType is not "2". FavouriteAPName "0" or "1" picks an APType,
        /// and the row is used only when that type's number equals the group block's ID.
        /// FavouriteAPPositionNumber becomes the key and is looked up as a StaticGroupID for the
        /// alias; the first row per key wins.
        /// </summary>
        private Dictionary<int, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template, string foldername)
        {
            Dictionary<int, string> groupDict = new Dictionary<int, string>();
            TableParam folderRow = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)InitiativeIndex.HomeFavourite).BlockId, template, false).Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);
            BlockData groupTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)InitiativeIndex.HomeGroupParam).BlockId, template, false);
            // The HomeGroupParam ParamId names the param whose UiValue GetGroupAlias returns as
            // the group's display text.
            int StaticGroupNameParam = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)InitiativeIndex.HomeGroupParam).ParamId;
            int StaticGroupIDParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)InitiativeIndex.StaticGroupID).ParamId;
            foreach (RowItemParam row in folderRow.RowParams)
            {
                int groupindex = 0;
                ParamBase data = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.FavouriteGroupParam)).ParamId);
                if (data != null && int.TryParse(data.Value, out groupindex))
                {
                    if (!(row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)InitiativeIndex.FavouriteAPGType).ParamId).Value.Equals("2")))
                    {
                        // A FavouriteAPName other than "0" or "1" leaves APType.None, which passes
                        // only when the group block's ID equals that value.
                        APType type = APType.None;
                        ParamBase groupTypeParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)(InitiativeIndex.FavouriteAPName)).ParamId);
                        if (groupTypeParam.Value == "0")
                        { type = APType.PA2_10W; }
                        else if (groupTypeParam.Value == "1")
                        { type = APType.APE600; }
                        if (groupTable.ID == (int)type)
                        {
                            ParamBase apParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => (int)InitiativeIndex.FavouriteAPPositionNumber == x.Index).ParamId);
                            int folderindex = 0;
                            if (apParam != null && int.TryParse(apParam.Value, out folderindex) && (!groupDict.ContainsKey(folderindex)))
                            {
                                string groupname = GetGroupAlias(groupTable, folderindex, StaticGroupNameParam, StaticGroupIDParamId);
                                // Rows whose alias comes back empty are not offered.
                                if (groupname != string.Empty)
                                    groupDict.Add(folderindex, groupname);
                            }
                        }
                    }
                }
            }
            return groupDict;
        }
        /// <summary>
        /// Rebuilds the group choices for the current home folder and checks the group value. A
        /// non-numeric home folder is first written back as -1. For a static folder, each folder
        /// row's FolderGroupParam number is looked up as a StaticGroupID in the group table. Rows
        /// typed "2" in FolderAPGType, or naming no group, are skipped, and labels are the group
        /// rows' HomeGroupParam UiValue. A home folder that is no static folder uses
        /// GetFavouriteAPList when HomeFavouriteSwitch is "1".
        /// </summary>
        private void UpdateDMOHomeGroupParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            ParamBase currentHomeFloderParamEntity = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => (int)InitiativeIndex.HomeFolderParam == x.Index).ParamId);
            int currentFloderIndex = 0;
            if (!int.TryParse(currentHomeFloderParamEntity.Value, out currentFloderIndex))
            {
                currentFloderIndex = _noneValue;
                currentHomeFloderParamEntity.SetRamValue(_noneValue.ToString(), false);
            }
            Table2dParam folderTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => (int)(InitiativeIndex.FolderGroupParam) == e.Index).BlockId, template, false).Table2D;
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            // A negative folder, -1 included, leaves only the None entry.
            if (currentFloderIndex >= 0)
            {
                int StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.StaticFolderID)).ParamId;
                // The folder is found by its StaticFolderID, not by position, so a home folder of
                // 10 selects the table whose attached StaticFolderID parses to 10.
                TableParam folderRow = folderTable.TableParams.FirstOrDefault(r => { ParamBase p = r.AttachedData.FirstOrDefault(p1 => p1.Id == StaticFolderID); return p != null && int.Parse(p.Value) == currentFloderIndex; });
                TableParam groupTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)InitiativeIndex.HomeGroupParam).BlockId, template, false).Table;
                int staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.StaticGroupID)).ParamId;
                if (folderRow == null)
                {
                    InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)(InitiativeIndex.HomeFavouriteSwitch));
                    if (initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId).Value == "1")
                    {
                        // Passes the home folder's UiValue, which GetFavouriteAPList compares with
                        // favourite table names; UpdateDMOHomeFloderParam labels favourite folders
                        // with those same names.
                        GetFavouriteAPList(relation, template, currentHomeFloderParamEntity.UiValue).ToList().ForEach(pair => { values.Add(pair.Key.ToString(), pair.Value); });
                    }
                }
                else
                {
                    for (int i = 0; i < folderRow.RowParams.Count; i++)
                    {
                        ParamBase PositionNumberParam = folderRow.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == (int)(InitiativeIndex.FolderGroupParam)).ParamId);
                        if (PositionNumberParam != null)
                        {
                            int index = 0;
                            if (int.TryParse(PositionNumberParam.Value, out index))
                            {
                                RowItemParam groupRow = groupTable.RowParams.FirstOrDefault(row =>
                                {
                                    ParamBase param = row.GetParamByParamId(staticgroupparamid);
                                    return param != null && int.Parse(param.Value) == index;
                                });
                                if (groupRow != null)
                                {
                                    if (!folderRow.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)InitiativeIndex.FolderAPGType).ParamId).Value.Equals("2"))
                                    {
                                        ParamBase forparam = groupRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)(InitiativeIndex.HomeGroupParam)).ParamId);
                                        if (forparam != null)
                                        {
                                            ParamBase positionNumParam = groupRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => (int)InitiativeIndex.StaticGroupID == x.Index).ParamId);
                                            // Example: a folder whose rows name groups 3 and 5,
                                            // with group 3 aliased "Ops" and the row naming 5
                                            // typed "2", yields None and Ops; a group value of "5"
                                            // then falls back to -1 below.
                                            int groupindex = (positionNumParam == null) ? _noneValue : int.Parse(positionNumParam.Value);
                                            if (!values.ContainsKey(groupindex.ToString()))
                                            {
                                                values.Add(groupindex.ToString(), forparam.UiValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            ParamBase targetHomeGroupParamEntity = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)PassivityIndex.DRANONOHomeFloderParam).ParamId);
            // The range is set before any value is written, so the value chosen below is one of
            // these keys.
            targetHomeGroupParamEntity.SetRange(values, true);
            // A home folder of -1 always leaves the group at -1.
            if (currentHomeFloderParamEntity.Value.Equals(_noneValue.ToString()))
            {
                targetHomeGroupParamEntity.SetRamValue(_noneValue.ToString(), false);
                return;
            }
            int groupIndex = _noneValue;
            if (!int.TryParse(targetHomeGroupParamEntity.Value, out groupIndex))
            {
                groupIndex = _noneValue;
            }
            // A non-numeric group, or one missing from the rebuilt list, falls back to -1.
            if (!values.ContainsKey(groupIndex.ToString()))
            { groupIndex = _noneValue; }
            targetHomeGroupParamEntity.SetRamValue(groupIndex.ToString(), false);
        }
    }
}
