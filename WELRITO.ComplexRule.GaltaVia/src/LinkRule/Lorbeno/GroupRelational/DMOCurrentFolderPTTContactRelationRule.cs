using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class DMOCurrentFolderPTTContactRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Set by UpdateDMOCurrentFloderParam when the folder value equals the static folder id
        /// (initiative entry 6) of a folder table that passes the visibility checks, and never set
        /// when the folder value is -1. ChangeSelectedFolderIndexDefaultGroupIndex and
        /// UpdateDMOPTTContactParam read it afterwards, so it reflects the current folder only when
        /// UpdateDMOCurrentFloderParam has run earlier in the same rebuild.
        /// </summary>
        private bool isStaticFolderDgnaFloder;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        public override int GetLinkType()
        {
            return 4252;
        }
        /// <summary>
        /// Marks no selection: its string form "-1" is the key of the None entry in the built
        /// ranges, the value written when a folder or contact is cleared, and the fallback when a
        /// stored value fails to parse or is missing from a new range.
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// Sets the PTT block (initiative entry 123) and the DMO block (entry 124) from the current
        /// contact. When the contact id is recorded in APPOCContactDic, is -1, or the favourite
        /// switch (entry 120) is "0", the blocks are made editable. Otherwise both are locked and
        /// show the folder's and the contact's display text. It reads APPOCContactDic and
        /// isStaticFolderDgnaFloder, so it must run after UpdateDMOCurrentFloderParam and
        /// UpdateDMOPTTContactParam have refreshed them.
        /// </summary>
        private void ChangeSelectedFolderIndexDefaultGroupIndex(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, ParamBase PTTContactParam)
        {

            // The relation entry only gives the parameter id. The parameter itself comes from the
            // initiative collection passed in, so its Value is the current one.
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favouritelist = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            // Entries 123 and 124 locate the PTT and DMO block parameters among the initiative
            // parameters. Both are written in every branch below.
            var PTTBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                x =>
                                                                                                                                                123 == x.Index).
                                                                                                                            ParamId);
            var DMOBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                x =>
                                                                                                                                                124 == x.Index).
                                                                                                                            ParamId);
            // Int32.Parse is evaluated first on every call, so the contact value must be an
            // integer string. Example: contact "-1" takes the first branch, while contact "12"
            // with the switch at "1" and 12 absent from APPOCContactDic takes the locking branch.
            if (APPOCContactDic.ContainsKey(Int32.Parse(PTTContactParam.Value)) || PTTContactParam.Value == _noneValue.ToString() || favouritelist.Value == "0")
            {
                // For a static folder only the DMO block is released. The PTT block keeps the
                // state UpdateDMOCurrentFloderParam gave it, which with the switch at "1" is
                // locked to the folder's text.
                if (isStaticFolderDgnaFloder)
                {
                    DMOBlockParam.Enable = true;
                    return;
                }
                PTTBlockParam.Enable = true;
                DMOBlockParam.Enable = true;
            }
            else
            {
                // The folder parameter (passive entry 0) supplies the text shown in the PTT block
                // and the contact supplies the DMO block's text, so the locked blocks mirror the
                // current selection.
                var noneParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

                PTTBlockParam.UiValue = noneParam.UiValue;
                PTTBlockParam.Enable = false;

                DMOBlockParam.UiValue = PTTContactParam.UiValue;
                DMOBlockParam.Enable = false;
            }
        }
        /// <summary>
        /// Entry point for every change event. It returns null on every path and does its work by
        /// writing ranges, values and enable flags on the parameters it looks up. A null args means
        /// a full recalculation. Otherwise the event type, and the block or parameter the event
        /// touched, decide whether the rebuild chain runs at the end. Some deletion events adjust
        /// the folder or contact first, so the rebuild starts from a consistent choice.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
           ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // With no parameters, relation or template there is nothing to look up. Template is
            // required because every block lookup in the rebuild goes through it.
            if (initiativeParamBases == null || !initiativeParamBases.Any() ||
                passivityParamBases == null || !passivityParamBases.Any() ||
                relation == null || template == null)
            {
                return null;
            }

            // Initiative entry 121 is read before anything else. When its value is "33", both
            // blocks are made editable and no range is rebuilt, so the folder and contact keep
            // whatever values they had.
            var ContactNumberSwitch = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId);
            if (ContactNumberSwitch.Value == "33")
            {
                var PTTBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
                var DMOBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);
                PTTBlockParam.Enable = true;
                DMOBlockParam.Enable = true;
                return null;
            }
            // Passive entry 0 is the folder selection and entry 1 the contact selection. Both are
            // handed to the delete and move helpers below.
            var passivityParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var PTTContactParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

            // A null args rebuilds everything in the order the later steps need: first the folder
            // range and static-folder flag, then the contact range for that folder, then
            // favourites pruning, and last the block states, which read the flag and
            // APPOCContactDic.
            if (args == null)
            {
                UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, PTTContactParam);
                return null;
            }
            // Records whether the event touched data the ranges are built from. The rebuild itself
            // runs once, after all the type checks.
            var needCalculatedParse = false;
            if (args is ValueChangedArgs)
            {
                var valueChangedArgs = args as ValueChangedArgs;
                // A change to any of these initiative parameters marks a full rebuild at the end.
                // Entries 122 and 121 also trigger the extra steps below.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId)||//Name
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId)||//ID
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId)||//Visibility
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId)||//AP_Table
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId)||//FavouriteSwitch
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId)||//ContactNumberSwitch
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 113 == x.Index).ParamId)||//ContactType
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 122 == x.Index).ParamId)||//SelectedFolderIndex
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 116 == x.Index).ParamId)||//DRANONOId
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 67 == x.Index).ParamId)||//DRANONOVisibility
                     valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 151 == x.Index).ParamId)//ParentFolderID

                    )
                {
                    needCalculatedParse = true;
                }
                // This runs before the rebuild at the end. It receives the contact, so it works
                // on the lists as they stood before this change.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 122 == x.Index).ParamId))
                {
                    ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, PTTContactParam);
                }
                // Changing the contact-number switch clears both the folder and the contact. The
                // rebuild then sees folder -1: UpdateDMOPTTContactParam lists only None and frees
                // both blocks, and the final ChangeSelectedFolderIndexDefaultGroupIndex call is
                // skipped.
                if (valueChangedArgs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 121 == x.Index).ParamId))
                {
                    passivityParam.SetRamValue(_noneValue.ToString(), false);
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
            else if (args is RowChangedArgs)
            {
                var rowChangedArgs = args as RowChangedArgs;
                // Row edits in the group block (entry 0), the folder block (entry 1) or the
                // favourites block (entry 110) trigger the rebuild.
                if (rowChangedArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) ||
                    rowChangedArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    rowChangedArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is AddRowArgs)
            {
                var addRowArgs = args as AddRowArgs;
                // For a single added row, the folder block is matched on the row's table and the
                // favourites block on the row itself. Adding rows to the group block (entry 0)
                // does not trigger a rebuild here.
                if (
                    addRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    addRowArgs.CurrentRow.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is BatchAddRowArgs)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;
                if (
                    batchAddRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    batchAddRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is DeleteRowArgs)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                // Deleting from the group block (entry 0) does not clear the contact outright.
                // Instead the ranges are rebuilt at once and the contact is matched back by its
                // display text. This branch leaves needCalculatedParse false, so
                // ChangeSelectedFolderIndexDefaultGroupIndex is not called for it.
                if (deleteRowArgs.CurrentTable.BlockID.Equals(
                   relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    // The display text is saved before the rebuild because
                    // UpdateDMOPTTContactParam resets the contact value to -1 when its id is no
                    // longer a key of the new range.
                    var PTTContactUiValue = PTTContactParam.UiValue;
                    UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    // Example: if the rebuilt range has an entry "9" shown as "Ops" and the saved
                    // text was "Ops", the contact is set to "9". If no entry shows "Ops", the
                    // contact becomes -1. When two entries share the text, the first one
                    // enumerated wins.
                    if (PTTContactParam.CollectionRange != null && PTTContactParam.CollectionRange.ContainsUiValue(PTTContactUiValue))
                    {
                        PTTContactParam.SetRamValue(PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == PTTContactUiValue).Key.ToString(), false);
                    }
                    else
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }
                }
                else if (deleteRowArgs.CurrentTable.BlockID.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    // This runs before the rebuild so it compares the contact with the group the
                    // deleted row named.
                    DeleteDRANONOHomeFloderRow(passivityParam, PTTContactParam, args, relation, template);
                    needCalculatedParse = true;
                }
                else
                {
                    // Deletions in any other block, such as the favourites block, only mark the
                    // rebuild.
                    needCalculatedParse = true;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                // Batch deletion in the group block follows the same steps as a single deletion:
                // save the text, rebuild, then restore by text.
                if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    var PTTContactUiValue = PTTContactParam.UiValue;
                    UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if (PTTContactParam.CollectionRange != null && PTTContactParam.CollectionRange.ContainsUiValue(PTTContactUiValue))
                    {
                        PTTContactParam.SetRamValue(PTTContactParam.CollectionRange.Values.FirstOrDefault(p => p.Value == PTTContactUiValue).Key.ToString(), false);
                    }
                    else
                    {
                        PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    }

                }
                else if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    DeleteDRANONOHomeFloderRow(passivityParam, PTTContactParam, args, relation, template);
                    needCalculatedParse = true;
                }
                else
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is AddTableArgs)
            {
                var addTableArgs = args as AddTableArgs;
                // Adding a table to the folder block or the favourites block marks the rebuild. No
                // selection is cleared first.
                if (addTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
                else if (addTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is DeleteTableArgs)
            {
                var deleteTableArgs = args as DeleteTableArgs;
                // Deleting a folder table clears the folder first when that table's static id is
                // the current folder value. The rebuild then sees folder -1 and clears the contact
                // too. Deleting a favourites table only marks the rebuild, and
                // UpdateDMOCurrentFloderParam then drops a folder value that is no longer listed.
                if (deleteTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    DeleteDRANONOHomeFloderTable(passivityParam, PTTContactParam, args, relation);
                    needCalculatedParse = true;
                }
                else if (deleteTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var batcheleteTableArgs = args as BatchDeleteTableArgs;
                // Batch table deletion is handled like single deletion, with every deleted table
                // checked against the folder value.
                if (batcheleteTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    DeleteDRANONOHomeFloderTable(passivityParam, PTTContactParam, args, relation);
                    needCalculatedParse = true;
                }
                else if (batcheleteTableArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                var table2DMoveArgs = args as Table2DMoveArgs;
                // Moving a folder table only checks that the folder value still parses. The folder
                // is keyed by the table's static id, not by its position.
                if (table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    MoveDRANONOHomeFloderTable(passivityParam, PTTContactParam, args);
                    needCalculatedParse = true;
                }
                else if (table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needCalculatedParse = true;
                }
            }



            // The rebuild runs in the same order as for a null args.
            if (needCalculatedParse)
            {
                UpdateDMOCurrentFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDMOPTTContactParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                // With folder -1, UpdateDMOPTTContactParam has already cleared the contact and
                // enabled both blocks, because the static-folder flag is always false for folder
                // -1.
                if (!passivityParam.Value.Equals(_noneValue.ToString()))
                {
                    ChangeSelectedFolderIndexDefaultGroupIndex(initiativeParamBases, passivityParamBases, relation, PTTContactParam);
                }
            }
            return null;
        }
        /// <summary>
        /// The folder value is a static folder id, which a move does not change, so it is left as
        /// it is.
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
            int CurrentFolderIndex = 0;//分组选中值
            // A value that is not an integer cannot name any static folder, so it is replaced by
            // -1. An integer value is kept.
            if (!int.TryParse(CurrentFolderParam.Value, out CurrentFolderIndex))
            {
                CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                return;
            }
        }
        /// <summary>
        /// Clears the folder selection when its value is the static folder id (index 6) of a deleted
        /// table. Other values are not renumbered.
        /// </summary>
        private void DeleteDRANONOHomeFloderTable(ParamBase CurrentFolderParam, ParamBase PTTContactParam, BaseSourceArgs args, ComplexLink relation)
        {
            if (args == null)
            {
                return;
            }
            // Only table deletions are handled here. Any other event type leaves the folder
            // untouched.
            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }
            if (args is DeleteTableArgs)
            {
                DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
                int CurrentFolderIndex = 0;//分组选中值
                if (!int.TryParse(CurrentFolderParam.Value, out CurrentFolderIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                // The id test comes first in the condition, so int.Parse is applied only to the
                // deleted table's static id parameter and not to its other attached data. Example:
                // with folder "4", deleting a table with static id 4 sets the folder to "-1",
                // while a table with static id 5 leaves it unchanged.
                if (deleteTableArgs.DeletedTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId && int.Parse(p.Value) == CurrentFolderIndex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var batchDeleteTableArgs = args as BatchDeleteTableArgs;
                int currentindex = 0;
                if (!int.TryParse(CurrentFolderParam.Value, out currentindex))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                // In the batch form, the folder is cleared when any one of the deleted tables
                // carries the current static id.
                if (batchDeleteTableArgs.DeletedTables.Any(t => t.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId && int.Parse(p.Value) == currentindex)))
                {
                    CurrentFolderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }

            }
        }
        /// <summary>
        /// Clears the contact when the deleted row named the contact's group, but only when the row
        /// belongs to the table whose static folder id (index 6) equals the folder value. Example:
        /// with a folder value of "2", only deletions in the folder with static id 2 count.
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
            // The folder block (entry 1) supplies the table list used to confirm that the deleted
            // rows belong to one of its tables.
            var table2D = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template).Table2D;
            if (args is DeleteRowArgs)
            {

                DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;//当前值与删除值对比
                // IndexOf serves only as a membership test. A table not found in the folder block
                // gives -1 and ends the check.
                int CurrentHomeFolderIndex = table2D.TableParams.IndexOf(deleteRowArgs.CurrentTable);
                if (CurrentHomeFolderIndex < 0)
                {
                    return;
                }
                // The static id is compared as a string, so the table's id text must equal the
                // folder value exactly: "2" and "02" do not match.
                if (!deleteRowArgs.CurrentTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId && CurrentFolderParam.Value.Equals(p.Value)))
                {
                    return;
                }
                if (!deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId))
                {
                    return;
                }
                // The contact value is compared with the group (index 1 value) the deleted row named.
                if (PTTContactParam.Value.Equals(deleteRowArgs.DeletedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId)?.Value))//选中值已经被删除
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                // A surviving contact whose value is not an integer is reset to -1. The parsed
                // number is not used further.
                var currentGroupIndex = 0;//联系人选中值
                var result = int.TryParse(PTTContactParam.Value, out currentGroupIndex);
                if (!result)
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs deleteRowArgs = args as BatchDeleteRowArgs;
                int CurrentHomeFolderIndex = table2D.TableParams.IndexOf(deleteRowArgs.CurrentTable);
                if (CurrentHomeFolderIndex < 0)
                {
                    return;
                }
                if (!deleteRowArgs.CurrentTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId && CurrentFolderParam.Value.Equals(p.Value)))
                {
                    return;
                }
                if (!deleteRowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId))
                {
                    return;
                }
                // If any of the deleted rows named the contact's group, the contact is cleared.
                if (deleteRowArgs.DeletedRows.Exists(r => PTTContactParam.Value.Equals(r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId)?.Value)))
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                var currentGroupIndex = 0;//联系人选中值
                var result = int.TryParse(PTTContactParam.Value, out currentGroupIndex);
                if (!result)
                {
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }





        }
        /// <summary>
        /// Tells whether any favourites table (the block of entry 110) carries folderindex as its
        /// favourites-folder id (entry 111). A table without that parameter counts as -1, so a call
        /// with -1 returns true when such a table exists.
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, int folderindex)
        {
            var table = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            for (int m = 0; m < table.Table2D.TableParams.Count; m++)
            {
                var favouritegrouip_b = table.Table2D.TableParams[m].AttachedData.FirstOrDefault(x =>
                                                                                               x.Id ==
                                                                                               relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                u => u.Index == 111)
                                                                                                   .ParamId);
                var index_b = favouritegrouip_b == null ? _noneValue : int.Parse(favouritegrouip_b.Value);
                if (index_b == folderindex)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For each favourites table whose entry-111 id equals folderindex, removes from the
        /// contact range every key that a row of that table lists under entry 112 with entry 114 at
        /// "0". It keeps the -1 None entry and then clears the contact. Example: rows (112 "8", 114
        /// "0") and (112 "9", 114 "4") turn the range {-1, 8, 9} into {-1, 9}.
        /// </summary>
        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase PTTContactParam)
        {
            var table = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            for (int m = 0; m < table.Table2D.TableParams.Count; m++)
            {
                TableParam tableParam_u = table.Table2D.TableParams[m];
                var favouritegrouip_b = tableParam_u.AttachedData.FirstOrDefault(x =>
                                                                                               x.Id ==
                                                                                               relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                u => u.Index == 111)
                                                                                                   .ParamId);
                var index_b = favouritegrouip_b == null ? _noneValue : int.Parse(favouritegrouip_b.Value);
                if (index_b == folderindex)
                {
                    if (PTTContactParam.CollectionRange != null)
                    {
                        // The range is edited as a copy and then handed back with SetRange.
                        var ranges = new Dictionary<string, string>(PTTContactParam.CollectionRange.Values);
                        // The index advances only when an entry is kept, because removing an entry
                        // moves the next one into position i.
                        for (int i = 0; i < ranges.Count; )
                        {
                            KeyValuePair<string, string> pair = ranges.ElementAt(i);
                            if (pair.Key == _noneValue.ToString())
                            {
                                i++;
                                continue;
                            }
                            // GetParamByParamId is read for entries 112 and 114 on each row
                            // checked, and its Value is used directly, so every row must carry
                            // both parameters.
                            var any = tableParam_u.RowParams.Any(r => r.GetParamByParamId(
                                                                                            relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                u => u.Index == 112)
                                                                                                    .ParamId).Value.Equals(pair.Key)
                                                                      &&
                                                                      r.GetParamByParamId(
                                                                                            relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                u => u.Index == 114)
                                                                                                    .ParamId).Value.Equals("0"));
                            if (any)
                            {
                                ranges.Remove(pair.Key);
                            }
                            else
                            {
                                i++;
                            }
                        }
                        PTTContactParam.SetRange(ranges, true);
                    }
                    /*避免切换收藏夹时,展示的成员项依然是收藏夹的分组成员*/
                    PTTContactParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
        }
        /// <summary>
        /// Does nothing when the favourite switch (entry 120) is "1". With the switch at "0", it
        /// frees both blocks. If the current folder value is also a favourites-folder id, it
        /// removes every favourites id from the folder range, clears and disables the folder, and
        /// clears and disables the contact. With any other switch value, it re-enables the folder
        /// and contact.
        /// </summary>
        private void RefreshFolderAndGroup(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template)
        {



            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            if (
                initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId).Value
                ==
                "1")
            {
                return;
            }

            var favouritelist = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId);
            var favouriteFolder = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var FavouritePTTContact = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            var PTTBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 123 == x.Index).ParamId);
            var DMOBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 124 == x.Index).ParamId);
            if (favouritelist.Value == "0")
            {
                PTTBlockParam.Enable = true;
                DMOBlockParam.Enable = true;
                int i = _noneValue;
                // A folder of -1, or a value that does not parse, means nothing is selected, so
                // there is nothing to prune. In that case, and when the folder is not a favourites
                // id, the folder and contact enable flags are left as they were.
                if (!int.TryParse(favouriteFolder.Value, out i)) i = _noneValue;
                if (i == _noneValue)
                {
                    return;
                }
                // Example: with the switch at "0", folder "7" and a favourites table whose
                // entry-111 id is 7, the folder range loses key "7" and every other key that is
                // some favourites table's id. The folder then becomes "-1" and the contact is
                // cleared.
                var needdelete = FavouriteFolderContains(relation, template, i);
                if (needdelete)
                {
                    if (favouriteFolder.CollectionRange != null)
                    {

                        var ranges = new Dictionary<string, string>(favouriteFolder.CollectionRange.Values);
                        for (int m = 0; m < ranges.Count; )
                        {
                            KeyValuePair<string, string> pair = ranges.ElementAt(m);
                            // Each key is parsed with Int32.Parse, which relies on the folder
                            // range holding integer strings as keys, as
                            // UpdateDMOCurrentFloderParam builds it.
                            if (FavouriteFolderContains(relation, template, Int32.Parse(pair.Key)))
                            {
                                ranges.Remove(pair.Key);
                            }
                            else
                            {
                                m++;
                            }
                        }
                        favouriteFolder.SetRange(ranges, true);


                    }
                    // The folder is cleared after its range is replaced and is then disabled.
                    // DeleteAllFavouriteGroup receives the old folder id in i, so it still finds
                    // the favourites table.
                    favouriteFolder.SetRamValue(_noneValue.ToString(), false);
                    favouriteFolder.Enable = false;
                    DeleteAllFavouriteGroup(relation, template, i, FavouritePTTContact);
                    FavouritePTTContact.Enable = false;
                }
            }
            else
            {
                // This branch is reached for switch values other than "0" and "1".
                favouriteFolder.Enable = true;
                FavouritePTTContact.Enable = true;
            }
        }
        /**
         * parentid 为-1时,认为自己可见
        */
        private bool CheckParentVisibility(ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            // Walks up the folder tree. It finds the folder table whose folder id (entry 152)
            // equals FatherID's value and returns false if that table's entry-67 value is "0";
            // otherwise it repeats the test with that table's own parent (entry 151). A parent id
            // that matches no table counts as visible. Example: a parent with entry 67 at "1"
            // whose own parent is -1 gives true, while any ancestor at "0" gives false.
            if (FatherID.Value == "-1")
            {
                return true;
            }
            var tetra_visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);
            var parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            var folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);
            foreach (var tableParam in folderBlock.Table2D.TableParams)
            {
                // Every table must carry entries 152 and 67, since their Value is read directly.
                // The first table with a matching id decides the result.
                if (tableParam.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId).Value == FatherID.Value)
                {
                    if (tableParam.AttachedData.FirstOrDefault(x => x.Id == tetra_visibility.ParamId).Value == "0")
                    {
                        return false;
                    }
                    else
                    {
                        return CheckParentVisibility(relation, folderBlock, tableParam.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the folder range from scratch and keeps the folder value only if it is still
        /// listed. Folder tables in the block of entry 1 contribute their static id (entry 6) with
        /// the table name, provided their entry-4 value is not "0" and every ancestor is visible.
        /// With the favourite switch at "1", favourites tables add their entry-111 id with their
        /// name. The first table to claim an id keeps it. The method also recomputes
        /// isStaticFolderDgnaFloder and the PTT block state.
        /// </summary>
        private void UpdateDMOCurrentFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template)
        {
            var blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
            var table2D = blockData.Table2D;
            var _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;
            var CurrentFavouriteParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
           
            // A folder value that does not parse is treated as -1, and it stays -1 after the range
            // check below.
            var APIndex = _noneValue;
            if (!int.TryParse(CurrentFavouriteParam.Value, out APIndex))
            {
                APIndex = _noneValue;
            }
            // The flag is cleared before the scan so a value from an earlier rebuild does not
            // survive for a folder that is no longer static.
            isStaticFolderDgnaFloder = false;
            var values = new Dictionary<string, string>();
            // The None entry goes in first, so it is present in the range this method sets, and
            // the -1 fallback below is always a valid key.
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            for (int i = 0; i < table2D.TableParams.Count; i++)
            {
                // Tables whose entry-4 value is "0" are left out together with their ids. The
                // entry-4 parameter must exist on every table, since its Value is read directly.
                var name = table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId).Value;
                if (!name.Equals("0"))
                {

                    var parent = table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);
                    if (CheckParentVisibility(relation, blockData, parent))
                    {
                        var folderparam = table2D.TableParams[i].AttachedData.FirstOrDefault(x =>
                                                                                               x.Id ==
                                                                                               _StaticFolderID);

                        // A table without a static id parameter maps to -1. The None entry already
                        // holds that key, so such a table adds nothing.
                        var index = folderparam == null ? _noneValue : int.Parse(folderparam.Value);
                        // Example: folder value "2" and a visible table with static id 2 set the
                        // flag. Folder "-1" never does, even when a table has no id.
                        if (index != _noneValue && index == APIndex)
                        {
                            isStaticFolderDgnaFloder = true;
                        }
                        if (!values.ContainsKey(index.ToString()))
                        {
                            values.Add(index.ToString(), table2D.TableParams[i].Name);
                        }
                    }
                }
            }
            /********************************收藏夹***************************************/
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var favouritelist = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            // Favourites folders are listed only with the switch at "1", and after the static
            // folders, so a favourites id equal to a static id keeps the static table's name.
            if (favouritelist.Value == "1")
            {
                var table_u = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
                for (int j = 0; j < table_u.Table2D.TableParams.Count; j++)
                {
                    var tablename_u = table_u.Table2D.TableParams[j].Name;
                    if (!string.IsNullOrEmpty(tablename_u))
                    {
                        var favouritegroup_u = table_u.Table2D.TableParams[j].AttachedData.FirstOrDefault(x =>
                                                                                               x.Id ==
                                                                                               relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                u => u.Index == 110)
                                                                                                   .ParamId);
                        // A favourites table is listed only when it has a name and its entry-110
                        // parameter is present and not "0".
                        if ((favouritegroup_u != null) && !favouritegroup_u.Value.Equals("0"))
                        {
                            var favouritegrouip_b = table_u.Table2D.TableParams[j].AttachedData.FirstOrDefault(x =>
                                                                                               x.Id ==
                                                                                               relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                u => u.Index == 111)
                                                                                                   .ParamId);
                            var index_b = favouritegrouip_b == null ? _noneValue : int.Parse(favouritegrouip_b.Value);
                            if (!values.ContainsKey(index_b.ToString()))
                            {
                                values.Add(index_b.ToString(), tablename_u);
                            }
                        }
                    }
                }
            }
            // A folder value missing from the new range falls back to -1, for example the id of a
            // hidden table.
            if (!values.ContainsKey(APIndex.ToString()))
            {
                APIndex = _noneValue;
            }
            /*****************************收藏夹 end*************************************/
            CurrentFavouriteParam.SetRange(values, true);
            // APIndex is a key of the range just set, either the surviving folder id or the None
            // entry.
            CurrentFavouriteParam.SetRamValue(APIndex.ToString(), false);
            var PTTContactNumber = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                x =>
                                                                                                                                                123 == x.Index).
                                                                                                                            ParamId);
            // With the switch at "1" and a static folder selected, the PTT block (entry 123) is
            // locked to the folder's display text. In every other case it is released.
            if (favouritelist.Value == "1" && isStaticFolderDgnaFloder)
            {
                PTTContactNumber.UiValue = CurrentFavouriteParam.UiValue;
                PTTContactNumber.Enable = false;
            }
            else
            {
                PTTContactNumber.Enable = true;
            }
        }
        /// <summary>
        /// Lists the contacts of the favourites table named foldername as a map from the entry-112
        /// id to the entry-115 display text. A row is skipped when the id is missing or not an
        /// integer, when entry 113 is "2", when entry 114 is "0", or when the id is already listed.
        /// Ids of rows whose entry 114 is "4" or "5" are also written to APPOCContactDic.
        /// </summary>
        private Dictionary<int, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template, string foldername)
        {
            Dictionary<int, string> APDic = new Dictionary<int, string>();
            var favouritegroupdb = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            // The favourites table is found by name because the caller passes the folder's display
            // text. With duplicate names, the first table wins.
            var folderparam = favouritegroupdb.Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);

            var FavouriteDMOGrouipDB = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var DMOGroupidParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId;
            var PagingnameParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 7 == e.Index).ParamId;
            // Cleared on each call, so afterwards it holds entries only from the folder listed
            // last. When this method is not called during a rebuild, entries from an earlier call
            // remain for ChangeSelectedFolderIndexDefaultGroupIndex to read.
            APPOCContactDic.Clear();
            foreach (var RowItem in folderparam.RowParams)
            {
                var FavouriteDMOGroupidItemParam = RowItem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 112).ParamId);
                var indexF = 0;
                if (FavouriteDMOGroupidItemParam == null || !int.TryParse(FavouriteDMOGroupidItemParam.Value, out indexF)) continue;
                // Entries 113 and 114 are read without a null check, so every row must carry both.
                if (RowItem.GetParamByParamId(
                                                relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                x =>
                                                                                                113 ==
                                                                                                x.Index)
                                                                                    .ParamId).Value.Equals("2")) continue;
                var FavouriteDMOGroupSwitchParam = RowItem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                x =>
                                                                                                114 ==
                                                                                                x.Index)
                                                                                    .ParamId);
                if (FavouriteDMOGroupSwitchParam.Value == "0") continue;
                // The duplicate check comes before both adds, and the two maps are filled together
                // from a cleared start, so Add is never given an id twice in either map.
                if (APDic.ContainsKey(indexF)) continue;
                var FavouriteDMOGroupNameItemParam = RowItem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 115 == x.Index).ParamId);
                // Example: a row with id 8, entry 114 at "4" and name "Team" goes into both maps.
                // The same row with entry 114 at "1" goes into the returned map only.
                if (FavouriteDMOGroupSwitchParam.Value == "4" ||
                    FavouriteDMOGroupSwitchParam.Value == "5")
                {
                    APPOCContactDic.Add(indexF, FavouriteDMOGroupNameItemParam.UiValue);
                }
                APDic.Add(indexF, FavouriteDMOGroupNameItemParam.UiValue);
            }
            return APDic;
        }
        /// <summary>
        /// Rebuilds the contact range for the current folder and keeps the contact only if its id
        /// is still listed. For a static folder table, the contacts are its rows, each resolved
        /// through the group table (the block of entry 0) by group id. When no folder table has
        /// that static id and the switch is "1", the contacts come from GetFavouriteAPList. The
        /// method reads isStaticFolderDgnaFloder, so UpdateDMOCurrentFloderParam must run first.
        /// </summary>
        private void UpdateDMOPTTContactParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, TemplateBase template)
        {
            var CurrentFavouriteParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var PTTContactParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            int currentFloderIndex = 0;//当前收藏夹值
            // A folder value that does not parse is written back as -1, which yields a range
            // holding only None.
            if (!int.TryParse(CurrentFavouriteParam.Value, out currentFloderIndex))
            {
                currentFloderIndex = _noneValue;
                CurrentFavouriteParam.SetRamValue(_noneValue.ToString(), false);
            }
            var apdb = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template);
            var values = new Dictionary<string, string>();
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            // Negative folder values, -1 included, leave only the None entry.
            if (currentFloderIndex >= 0)
            {
                var _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;
                // The static folder table is the first one in the folder block whose entry-6 id
                // parses to the folder value.
                var tablename = apdb.Table2D.TableParams.FirstOrDefault(r =>
                {
                    var param = r.AttachedData.FirstOrDefault(p =>
                                                                p.Id ==
                                                                _StaticFolderID);
                    return param != null && int.Parse(param.Value) == currentFloderIndex;
                });
                // The group block is read as a single table. Its rows carry the group id under
                // entry 7 and the group name under entry 0.
                var ap = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template).Table;
                var staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId;
                if (tablename == null)
                {
                    var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                    var favouritelist = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                    if (
                        favouritelist.Value
                        ==
                        "1")
                    {
                        // Keys already present are skipped, so the None entry keeps its text even
                        // if a favourites id is -1.
                        GetFavouriteAPList(relation, template, CurrentFavouriteParam.UiValue).ToList().ForEach(pair =>
                        {
                            if (!values.ContainsKey(pair.Key.ToString()))
                            {
                                values.Add(pair.Key.ToString(), pair.Value);
                            }
                        });
                    }
                }
                else
                {
                    // Example: a folder row with entry-1 value "12" and entry-5 value not "2",
                    // together with a group row whose entry-7 value is 12 and whose name is "Ops",
                    // adds "12" shown as "Ops". Rows with no matching group row, or whose entry-1
                    // value is not an integer, are skipped.
                    for (int i = 0; i < tablename.RowParams.Count; i++)
                    {
                        var folderindexparambase = tablename.RowParams[i].GetParamByParamId(
                                                                                            relation.InitiativeParamCollection.
                                                                                                     FirstOrDefault(
                                                                                                                    x =>
                                                                                                                    1 ==
                                                                                                                    x.Index)
                                                                                                     .ParamId);
                        if (folderindexparambase == null) continue;
                        var folderindex = 0;

                        if (!int.TryParse(folderindexparambase.Value, out folderindex)) continue;
                        // int.Parse runs on the entry-7 value of each group row until a match is
                        // found, so those values must be integers.
                        var groupidparam = ap.RowParams.FirstOrDefault(row =>
                                                                      {
                                                                          var paramBase = row.GetParamByParamId(staticgroupparamid);
                                                                          return paramBase != null && int.Parse(paramBase.Value) == folderindex;
                                                                      });
                        if (groupidparam == null) continue;
                        // Folder rows whose entry-5 value is "2" are not listed, even when their
                        // group row exists.
                        if (tablename.RowParams[i].GetParamByParamId(
                                                                relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                x =>
                                                                                                                5 == x.Index)
                                                                                    .ParamId).Value.Equals("2")) continue;
                        var nameparam = groupidparam.GetParamByParamId(
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                        x =>
                                                                                                                        0 == x.Index)
                                                                                            .ParamId);
                        if (nameparam == null) continue;
                        var id = groupidparam.GetParamByParamId(
                                                                relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                x =>
                                                                                                                7 == x.Index)
                                                                                    .ParamId);
                        // The key is the group row's own entry-7 id, which equals folderindex
                        // because the row was found by that id. Passing it through int and
                        // ToString drops formatting such as leading zeros.
                        var value_id = id == null ? _noneValue : int.Parse(id.Value);
                        if (!values.ContainsKey(value_id.ToString()))
                        {
                            values.Add(value_id.ToString(), nameparam.UiValue);
                        }
                    }
                }
            }
            // The range is replaced before the contact value is checked against values, so a
            // contact whose id was dropped falls back to -1.
            PTTContactParam.SetRange(values, true);
            // A folder of -1 always clears the contact.
            if (CurrentFavouriteParam.Value.Equals(_noneValue.ToString()))
            {
                PTTContactParam.SetRamValue(_noneValue.ToString(), false);
            }
            else
            {
                // Example: contact "12" stays when "12" is a key of the new range, while "abc" or
                // an unlisted "15" becomes "-1".
                int PTTIndex = _noneValue;
                if (!int.TryParse(PTTContactParam.Value, out PTTIndex))
                {
                    PTTIndex = _noneValue;
                }
                if (!values.ContainsKey(PTTIndex.ToString()))
                {
                    PTTIndex = _noneValue;
                }
                PTTContactParam.SetRamValue(PTTIndex.ToString(), false);
            }
            // When no contact is selected and the folder is not static, both blocks are released
            // here. ChangeSelectedFolderIndexDefaultGroupIndex produces the same state for contact
            // -1 when it runs.
            if (PTTContactParam.Value == _noneValue.ToString() &&
                !isStaticFolderDgnaFloder)
            {
                var PTTBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                x =>
                                                                                                                                                123 == x.Index).
                                                                                                                            ParamId);
                var DMOBlockParam = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                                                                                                x =>
                                                                                                                                                124 == x.Index).
                                                                                                                            ParamId);
                PTTBlockParam.Enable = true;
                DMOBlockParam.Enable = true;
            }
        }
        /// <summary>
        /// Holds the ids of favourites contacts whose entry 114 is "4" or "5". GetFavouriteAPList
        /// fills it, and ChangeSelectedFolderIndexDefaultGroupIndex reads it to keep the blocks
        /// editable for those contacts. Only GetFavouriteAPList clears it.
        /// </summary>
        private Dictionary<int, string> APPOCContactDic = new Dictionary<int, string>();

    }
}
