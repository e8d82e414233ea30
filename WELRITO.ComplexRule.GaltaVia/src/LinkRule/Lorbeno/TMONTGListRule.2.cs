/*
 * Reacts to editor events handed to AppliedPassivityParamRule and chooses a handler by the
 * argument's runtime type: initial load, a change of the notification-group index, row adds and
 * deletes in the attached tables, the background list, the folder and scan lists and the
 * notification list, and deletion of whole attached tables. Each handler finds a group's row in
 * the notification list by comparing the text of its id cell with a parsed integer, writes a type
 * code there, and copies that code into folder and scan rows through UpdateGroupTypeParam. Most
 * branches then call UpdateGroupListType, which rebuilds every attached table's selectable-group
 * range from the groups still of normal type. All data lives in the template's block data, fetched
 * again on each call through BlockDataFactory; the rule's own fields hold only fixed codes and
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.DBService;
using WELRITO.Special;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// Linking rule that keeps the group type of each notification-group row consistent with the
    /// attached tables, the background list and the folder and scan lists, and rebuilds each
    /// attached table's selectable-group range.
    /// </summary>
    public class TMONTGListRule : ComlpexRuleBase
    {
        #region Filed
        /// <summary>
        /// Group type codes written to the type column: 0 normal, 1 notification, 2 association, 4
        /// background; 5 is the value coverage-high is fixed to for notification groups.
        /// </summary>
        private readonly int _notificationGroupTypeValue = 1;
        /// <summary>
        /// Normal (0) is the only type GetNoUsedGroupListDic offers for selection. The second pass
        /// of UpdateGroupListType skips it when copying types to folder and scan rows, so only the
        /// explicit handlers write 0 to those rows.
        /// </summary>
        private readonly int _normalGroupTypeValue = 0;
        /// <summary>
        /// Written when an attached-table row refers to a group (AddATGList). Because it is not 0,
        /// that group drops out of the free list until a delete handler sets it back to normal.
        /// </summary>
        private readonly int _associationGroupTypeValue = 2;
        /// <summary>
        /// Only AddBGList writes this code into the notification list. The other handlers move a
        /// group out of it only by setting it back to normal.
        /// </summary>
        private readonly int _backgroundGroupTypeValue = 4;
        /// <summary>
        /// Written to the coverage-high cell, not to the type cell, each time a group becomes
        /// notification type, at load or on an index change.
        /// </summary>
        private readonly int _couHighTypeValue = 5;
        /// <summary>
        /// -1 stands for no group selected and is always the first range entry.
        /// </summary>
        private readonly int _noneValue = -1;
        /// <summary>
        /// Disable and enable are the two values written to a group's background cell. Disable is
        /// written when a group stops being the notification group or its attached table is
        /// deleted; enable is written when it becomes the notification group.
        /// </summary>
        private readonly int _disableValue = 0;
        private readonly int _enableValue = 1;
        /// <summary>
        /// Fixed parameter ids for the group id column of the notification list, folder list and
        /// scan list; UpdateGroupTypeParam tells folder from scan by comparing against
        /// FolderGroupPbID.
        /// </summary>
        private int StaticGroupPbID = 4567;
        /// <summary>
        /// AddFolderGroupList also uses this as the column holding the group id in newly added
        /// folder rows.
        /// </summary>
        private int FolderGroupPbID = 234;
        /// <summary>
        /// Used as the group column of scan rows. Any id passed to UpdateGroupTypeParam that is not
        /// FolderGroupPbID selects the scan type column.
        /// </summary>
        private int ScanGroupPbID = 908;
        #endregion

        #region Rule special method 

        /// <summary>
        /// Reports TMONT as the product type of this rule.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TMONT;
        }

        /// <summary>
        /// Link type code 4026 returned for this rule.
        /// </summary>
        public override int GetLinkType()
        {
            return 4026;
        }

        /// <summary>
        /// 从控参数类型改变后的业务规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty parameter collections end the call with no changes. Every path through
            // this method returns null: the rule writes its results directly into the block data
            // instead of returning the parameters to refresh.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // No event arguments means initial load: set up notification rows and the
            // attached-table group range, then derive all types.
            if (args == null)
            {
                //init
                InitDRANONOGroupList(relation, template);

                UpdateGroupListType(relation, template);
                return null;
            }
            else
            {
                //动作改变(主表的组变更仅需要改表格1，副表格2、3无需处理)
                if (args is ValueChangedArgs)
                {
                    //变更1--编辑值变更
                    var valueChangedArgs = args as ValueChangedArgs;

                    // The changed parameter is compared with the initiative entry registered at
                    // NTGGroupIndex. The relation must define that entry, since ParamId is read
                    // from the FirstOrDefault result without a null check.
                    var changedParamId = valueChangedArgs.CurrentParamBase.Id;
                    // Only a change of the notification-group index parameter triggers type
                    // changes; edits to any other value are ignored here.
                    if (changedParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGGroupIndex).ParamId))
                    {
                        // The type changes are written first so that the rebuild below computes
                        // ranges from the new types. In the reverse order the old notification
                        // group would stay out of the free list and the new one would stay in it.
                        NTGListGroupIndexParamValueChange(relation, template, args);

                        UpdateGroupListType(relation, template);
                    }
                }
                else if (args is RowChangedArgs)
                {
                    // The row's BlockID is compared with the block registered at
                    // NTGListBlockIndex. Row edits in any other block make no changes at all.
                    var rowChangedArgs = args as RowChangedArgs;
                    var changedBlockId = rowChangedArgs.CurrentRow.BlockID;
                    // Any row edit in the notification list may change names or ids, so only the
                    // ranges and folder/scan types are refreshed.
                    if (changedBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId))
                    {
                        UpdateGroupListType(relation, template);
                    }
                }
                else if (args is AddRowArgs)
                {
                    //变更2--include Add表格
                    var addRowArgs = args as AddRowArgs;
                    // The table's block decides the handler: the attached-table block, the
                    // background-list block, or either the folder or the scan list block. An add
                    // into any other block still reaches the range rebuild below.
                    var addTableBlockId = addRowArgs.CurrentTable.BlockID;
                    if (addTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                    {
                        // Groups referred to by the new attached rows become association type.
                        AddATGList(relation, template, args);
                    }
                    else if (addTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.BGListBlockIndex).BlockId))
                    {
                        // Groups named by the new background rows become background type. Attached
                        // tables or rows that used those groups are cleared.
                        AddBGList(relation, template, args);
                    }
                    else if (addTableBlockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId) || addTableBlockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId))
                    {
                        // The new folder or scan rows copy the current type of the group they
                        // point at.
                        AddFolderGroupList(relation, template, args);
                    }


                    // UpdateGroupListType runs after every add, delete or table event, whichever
                    // branch matched, so ranges and folder/scan types reflect the types just
                    // written.
                    UpdateGroupListType(relation, template);
                }
                else if (args is BatchAddRowArgs)
                {
                    // A batch add uses the same three-way dispatch as a single add. Each handler
                    // takes the added rows from the end of the table.
                    var addRowArgs = args as BatchAddRowArgs;
                    var addTableBlockId = addRowArgs.CurrentTable.BlockID;
                    if (addTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                    {
                        AddATGList(relation, template, args);
                    }
                    else if (addTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.BGListBlockIndex).BlockId))
                    {
                        AddBGList(relation, template, args);
                    }
                    else if (addTableBlockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId) || addTableBlockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId))
                    {
                        AddFolderGroupList(relation, template, args);
                    }

                    UpdateGroupListType(relation, template);
                }
                else if (args is DeleteRowArgs)
                {

                    // The deleted row's table decides the handler: the attached table, the
                    // background list or the notification list. Deletes in folder or scan lists
                    // have no handler and only trigger the rebuild.
                    var deleteRowArgs = args as DeleteRowArgs;
                    var deleteTableBlockId = deleteRowArgs.CurrentTable.BlockID;
                    if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                    {
                        //删除SSS表格 = >变更表格1中对应表格2和表格3
                        DeleteATGList(relation, template, args);
                    }
                    else if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.BGListBlockIndex).BlockId))
                    {
                        //删除任意表格= >变更表格1中对应行表格3
                        DeleteBGList(relation, template, args);
                    }
                    else if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId))
                    {
                        //删除表格1中的某行表格 = >变更表格1中对应表格2和表格3
                        DeleteGroupList(relation, template, args);
                    }
                    // The rebuild runs after the handler, so groups just set back to normal show
                    // up again in the attached tables' ranges.
                    UpdateGroupListType(relation, template);
                }
                else if (args is BatchDeleteRowArgs)
                {
                    // A batch delete mirrors the single-row branch. Each handler reads the removed
                    // rows from DeletedRows.
                    var deleteRowArgs = args as BatchDeleteRowArgs;
                    var deleteTableBlockId = deleteRowArgs.CurrentTable.BlockID;
                    if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                    {
                        //删除SSS表格 = >变更表格1中对应表格2和表格3
                        DeleteATGList(relation, template, args);
                    }
                    else if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.BGListBlockIndex).BlockId))
                    {
                        //删除任意表格= >变更表格1中对应行表格3
                        DeleteBGList(relation, template, args);
                    }
                    else if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId))
                    {
                        //删除表格1中的某行表格 = >变更表格1中对应表格2和表格3
                        DeleteGroupList(relation, template, args);
                    }
                    UpdateGroupListType(relation, template);
                }
                else if (args is AddTableArgs)
                {
                    // A new attached table starts without rows, so only its group range needs
                    // filling.
                    UpdateGroupListType(relation, template);
                }
                else if (args is DeleteTableArgs)
                {
                    // Only deleting an attached table has a handler. The range rebuild runs for a
                    // deleted table of any block.
                    var deleteRowArgs = args as DeleteTableArgs;
                    var deleteTableBlockId = deleteRowArgs.CurrentTable2dParam.BlockID;
                    if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                    {
                        //删除SSS表格 = >变更表格1中对应表格2和表格3
                        DeleteATGTable(relation, template, args);
                    }
                    UpdateGroupListType(relation, template);
                }
                else if (args is BatchDeleteTableArgs)
                {
                    // The batch form of a table delete uses the same check and handler.
                    // DeleteATGTable reads the removed tables from DeletedTables.
                    var deleteRowArgs = args as BatchDeleteTableArgs;
                    var deleteTableBlockId = deleteRowArgs.CurrentTable2dParam.BlockID;
                    if (deleteTableBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                    {
                        //删除SSS表格 = >变更表格1中对应表格2和表格3
                        DeleteATGTable(relation, template, args);
                    }
                    UpdateGroupListType(relation, template);
                }
                // Event types not matched above reach this point without changes.
                return null;
            }
        }

        /// <summary>
        /// Prepares the data at load. Notification-list rows already of notification type get a
        /// fixed, locked coverage-high, and the group parameter in the attached tables'
        /// AttachDataTemplate is narrowed to None. The notification list and attached blocks must
        /// exist, since their tables are used without null checks.
        /// </summary>
        private void InitDRANONOGroupList(ComplexLink relation, TemplateBase template)
        {
            if (relation == null || template == null)
            {
                return;
            }

            //Notification Group List
            var notificationGroupTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            // Each row must contain the type parameter, because its Value is read without a null
            // check.
            foreach (var row in notificationGroupTable.RowParams)
            {
                var ntgGroupType = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);

                // A group already of notification type has its coverage-high value fixed to 5 and
                // locked so it cannot be edited.
                if (ntgGroupType.Value.Equals(_notificationGroupTypeValue.ToString()))
                {
                    var couHighParam = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListCOUBlockIndex).ParamId);
                    // The value is written before the cell is locked, the same order
                    // NTGListGroupIndexParamValueChange uses.
                    couHighParam.SetRamValue(_couHighTypeValue.ToString(), false);
                    couHighParam.Enable = false;
                }
            }

            //Attached Table Group List
            var atTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId, template).Table2D;

            // At init every attached table's group range is reduced to None alone and its value
            // set to None; UpdateGroupListType then fills in the free groups.
            var noneDicSource = new Dictionary<string, string>();
            noneDicSource.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

            // The group parameter is searched in AttachDataTemplate by the id at
            // AttachmentTableGroupIndex. If no entry matches, the reset is skipped and the rest of
            // init still runs.
            var groupIndex = atTable.AttachDataTemplate.FirstOrDefault(p =>
                    p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableGroupIndex).ParamId));

            if (groupIndex != null)
            {
                // The range is replaced before the value is set, so the value -1 is set against a
                // range that contains it.
                groupIndex.SetRange(noneDicSource, true);
                groupIndex.SetRamValue(_noneValue.ToString(), false);
            }
        }

        /// <summary>
        /// Moves notification status from the previously selected group to the newly selected one.
        /// The old group becomes normal, with coverage-high unlocked and background disabled. The
        /// new group becomes notification type, with coverage-high fixed and background enabled.
        /// The folder and scan rows of both groups follow their group.
        /// </summary>
        private void NTGListGroupIndexParamValueChange(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            if (!(args is ValueChangedArgs))
            {
                return;
            }

            // The folder and scan blocks are 2D. Each holds several tables, and
            // UpdateGroupTypeParam scans them all.
            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var folderTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId, template).Table2D.TableParams;
            var scanTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId, template).Table2D.TableParams;
            var valueChangedArgs = args as ValueChangedArgs;
            var param = valueChangedArgs.CurrentParamBase;
            // Example: ChangedValue "3" and Value "7" move notification status from group 3 to
            // group 7. A change from "-1" to "7" skips the demotion and only promotes group 7.
            int lastIndex = _noneValue;
            // ChangedValue is read as the previous index and the parameter's Value as the new one;
            // if either is not numeric, or they are equal, nothing changes.
            if (!int.TryParse(valueChangedArgs.ChangedValue, out lastIndex))
            {
                return;
            }

            int currentIndex = _noneValue;
            if (!int.TryParse(param.Value, out currentIndex))
            {
                return;
            }

            if (lastIndex == currentIndex)
            {
                return;
            }

            // The previously selected group returns to normal: its folder and scan rows follow,
            // coverage-high is editable again and background is disabled.
            if (lastIndex >= 0 && lastIndex != _noneValue && ntgTable.RowParams.Any(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(lastIndex.ToString())))
            {
                // Rows are matched by string equality between the id cell and the index's decimal
                // text. An id cell holding "03" therefore does not match index 3.
                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(lastIndex.ToString()));
                if (groupStatusRow == null)
                {
                    // The outer check already requires the old id to be in the list.
                    return;
                }

                // The type cell is located through the passive block entry at NTGListGTBlockIndex.
                // Every handler repeats this same lookup.
                var groupStatusParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                //上一个组变为Normal组
                groupStatusParam.SetRamValue(_normalGroupTypeValue.ToString(), false);

                // Both folder and scan tables are updated, so rows referring to the old group stop
                // showing notification type.
                UpdateGroupTypeParam(folderTable, lastIndex, relation, _normalGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(scanTable, lastIndex, relation, _normalGroupTypeValue, ScanGroupPbID);

                var couParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListCOUBlockIndex).ParamId);
                couParam.Enable = true;

                //Backgournd组关联改为Disable
                var backgroundParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListBackgroundBlockIndex).ParamId);
                // The background cell of the old group gets the disable code, 0.
                backgroundParam.SetRamValue(_disableValue.ToString(), false);
            }



            // The newly selected group becomes notification type, with coverage-high forced to 5
            // and locked and background enabled.
            if (currentIndex >= 0 && currentIndex != _noneValue)
            {
                // If the new id has no row in the notification list, nothing is promoted. The
                // demotion of the old group above has already been applied by then.
                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(currentIndex.ToString()));
                if (groupStatusRow == null)
                {
                    return;
                }

                var groupStatusParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                //新的组变为NotificatioGroup组
                groupStatusParam.SetRamValue(_notificationGroupTypeValue.ToString(), false);

                // Folder and scan rows pointing at the new group take type 1 as well.
                UpdateGroupTypeParam(folderTable, currentIndex, relation, _notificationGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(scanTable, currentIndex, relation, _notificationGroupTypeValue, ScanGroupPbID);

                //Coverage High组关联改为IS unaffected
                var couParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListCOUBlockIndex).ParamId);
                couParam.SetRamValue(_couHighTypeValue.ToString(), false);
                couParam.Enable = false;

                //Backgournd组关联改为Enable
                var backgroundParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListBackgroundBlockIndex).ParamId);
                // Background is switched on only for the group that is now the notification group.
                backgroundParam.SetRamValue(_enableValue.ToString(), false);
            }


        }

        /// <summary>
        /// Sets the type cell of every row, in every folder or scan table, whose group column
        /// equals the given group id. Any id
        /// other than the folder one selects the scan type column.
        /// </summary>
        private void UpdateGroupTypeParam(ObservableCollection<TableParam> folderListTable, int lastIndex, ComplexLink relation, int typeValue, int paramId)
        {
            // A null table collection leaves every row unchanged.
            if (folderListTable == null)
            {
                return;
            }

            // The type column follows paramId. FolderGroupPbID selects the folder type column, and
            // any other id selects the scan type column.
            int typeParamIndex;
            if (paramId == FolderGroupPbID)
            {
                typeParamIndex = (int)EnumPassivityIndex.FolderListTypeBlockIndex;
            }
            else
            {
                typeParamIndex = (int)EnumPassivityIndex.ScanListTypeBlockIndex;
            }

            foreach (var table in folderListTable)
            {
                // Every row of every table is tested. Each row must contain the group column,
                // whose Value is compared as text with the id's decimal form.
                foreach (var row in table.RowParams.Where(x => x.GetParamByParamId(paramId).Value.Equals(lastIndex.ToString())))
                {
                    // The type column's id comes from the relation's passive block at the chosen
                    // index. The numeric type is written as text, so type 2 becomes "2".
                    var param = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == typeParamIndex).ParamId);
                    param.SetRamValue(typeValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Marks each group referred to by rows just added to an attached table as association
        /// type. The type is also copied into the folder and scan rows of that group.
        /// </summary>
        private void AddATGList(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            // Runs only for adds into the attached-table block, as single or batch.
            if (!(args is AddRowArgs && (args as AddRowArgs).CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId))
                && !(args is BatchAddRowArgs && (args as BatchAddRowArgs).CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId)))
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var folderTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId, template).Table2D.TableParams;
            var scanTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId, template).Table2D.TableParams;
            // A single add yields the event's CurrentRow. A batch add takes its rows from the end
            // of the table.
            var addRowList = new List<RowItemParam>();
            if (args is AddRowArgs)
            {
                var addArgs = args as AddRowArgs;
                addRowList.Add(addArgs.CurrentRow);
            }
            else
            {
                var addArgs = args as BatchAddRowArgs;
                // A batch add is taken to append its rows at the end, so the last AddCount rows
                // are collected, newest first; the bound check stops reading before row 0 when
                // AddCount exceeds the row count.
                for (int i = 0; i < addArgs.AddCount; i++)
                {
                    if (i < addArgs.CurrentTable.RowParams.Count)
                    {
                        // Example: a table of 5 rows with AddCount 2 yields row 4, then row 3.
                        addRowList.Add(addArgs.CurrentTable.RowParams[addArgs.CurrentTable.RowParams.Count - 1 - i]);
                    }
                }
            }
            foreach (var addRow in addRowList)
            {
                // An attached row's group cell is found by the ParamId of the initiative entry at
                // AttachmentTableBlockIndex. The same entry gives the attached block's id.
                var param = addRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).ParamId);
                int index = _noneValue;
                // Rows whose group cell is negative or not numeric are skipped; each valid group
                // becomes association type along with its folder and scan rows.
                if (!int.TryParse(param.Value, out index) || index < 0)
                {
                    continue;
                }

                // A group id missing from the notification list is skipped without changes.
                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                if (groupStatusRow == null)
                {
                    continue;
                }

                var groupTypeParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                //组变为association组
                groupTypeParam.SetRamValue(_associationGroupTypeValue.ToString(), false);

                UpdateGroupTypeParam(folderTable, index, relation, _associationGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(scanTable, index, relation, _associationGroupTypeValue, ScanGroupPbID);
            }
        }

        /// <summary>
        /// Handles rows added to the background list. Each referenced group becomes background
        /// type. Then every attached table whose group value, or whose rows, point at those groups
        /// or at a negative id is cleared.
        /// </summary>
        private void AddBGList(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            // Unlike AddATGList, the block is not checked here. The dispatcher calls this only for
            // adds into the background-list block.
            if (!(args is AddRowArgs) && !(args is BatchAddRowArgs))
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var addRowList = new List<RowItemParam>();
            if (args is AddRowArgs)
            {
                var addArgs = args as AddRowArgs;
                addRowList.Add(addArgs.CurrentRow);
            }
            else
            {
                var addArgs = args as BatchAddRowArgs;
                // The rows are chosen from the end of the table exactly as in AddATGList: the last
                // AddCount rows, newest first.
                for (int i = 0; i < addArgs.AddCount; i++)
                {
                    if (i < addArgs.CurrentTable.RowParams.Count)
                    {
                        addRowList.Add(addArgs.CurrentTable.RowParams[addArgs.CurrentTable.RowParams.Count - 1 - i]);
                    }
                }
            }

            // Every parsed group id from the added background rows, negatives included, is
            // collected; attached tables and their rows pointing at these ids are cleared.
            var notExistsIndex = new List<int>();
            foreach (var addRow in addRowList)
            {
                // Background rows hold their group id in the parameter at BGListGroupIndex.
                var param = addRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.BGListGroupIndex).ParamId);
                int index = _noneValue;
                if (!int.TryParse(param.Value, out index))
                {
                    continue;
                }
                // The id is recorded before the negative check, so a -1 row also counts, although
                // negative ids are cleared anyway.
                notExistsIndex.Add(index);
                if (index < 0)
                {
                    continue;
                }

                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                if (groupStatusRow == null)
                {
                    continue;
                }

                var groupTypeParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                //组变为Background组
                groupTypeParam.SetRamValue(_backgroundGroupTypeValue.ToString(), false);
            }

            // Every attached table is scanned after the types are set, even when no background row
            // parsed.
            var attachTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId, template).Table2D;
            foreach (var table in attachTable.TableParams)
            {
                // Each table's own group value lives in AttachedData under the id at
                // AttachmentTableGroupIndex. It must be present, since its Value is read directly.
                var attachedProperties = table.AttachedData;
                var attachParam = attachedProperties.FirstOrDefault(p =>
                    p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableGroupIndex).ParamId));
                int groupIndex = _noneValue;
                // TryParse sets groupIndex to 0 when the text does not parse. A non-numeric group
                // value is then compared as group 0, not as None.
                int.TryParse(attachParam.Value, out groupIndex);
                // A table whose group is negative or now taken by the background list falls back
                // to None.
                if (groupIndex < 0 || notExistsIndex.Contains(groupIndex))
                {
                    attachParam.SetRamValue(_noneValue.ToString(), false);
                }

                // The index advances only when no row is removed, since RemoveAt shifts the next
                // row into position i.
                for (int i = 0; i < table.RowParams.Count;)
                {
                    // attachParam is reused for each row's group cell; the table-level parameter
                    // was handled just above.
                    attachParam = table.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).ParamId);
                    groupIndex = _noneValue;
                    // Example: rows referring to groups 2, 5 and 2, with group 2 just taken by a
                    // background row, leave only the row for group 5.
                    int.TryParse(attachParam.Value, out groupIndex);
                    if (groupIndex < 0 || notExistsIndex.Contains(groupIndex))
                    {
                        table.RowParams.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Sets back to normal the groups referred to by deleted attached-table rows, and their
        /// folder and scan rows. With isClear and a table it does the same for all of that table's
        /// rows without a row-delete event.
        /// </summary>
        public void DeleteATGList(ComplexLink relation, TemplateBase template, BaseSourceArgs args, bool isClear = false, TableParam table = null)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            // isClear lets a caller pass a whole table to reset its rows' groups without a
            // row-delete event; then only the given table's rows are used, and none when it is
            // null.
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs) && !isClear)
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var folderTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId, template).Table2D.TableParams;
            var scanTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId, template).Table2D.TableParams;
            var deleteRowList = new List<RowItemParam>();
            // With a row-delete event, isClear and table are ignored, because these branches are
            // checked first.
            if (args is DeleteRowArgs)
            {
                var deleteArgs = args as DeleteRowArgs;
                deleteRowList.Add(deleteArgs.DeletedRow);
            }
            else if (args is BatchDeleteRowArgs)
            {
                var deleteArgs = args as BatchDeleteRowArgs;
                deleteRowList.AddRange(deleteArgs.DeletedRows);
            }
            else if (isClear)
            {
                deleteRowList.Clear();
                if (table != null)
                {
                    deleteRowList.AddRange(table.RowParams);
                }
            }

            foreach (var deleteRow in deleteRowList)
            {
                // Each deleted attached row's group goes back to normal, and its folder and scan
                // rows follow.
                var param = deleteRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).ParamId);
                int index = _noneValue;
                // Negative or non-numeric ids are skipped, and so are ids missing from the
                // notification list below.
                if (!int.TryParse(param.Value, out index) || index < 0)
                {
                    continue;
                }

                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                if (groupStatusRow == null)
                {
                    continue;
                }

                var groupTypeParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                //组变为normal组
                groupTypeParam.SetRamValue(_normalGroupTypeValue.ToString(), false);

                UpdateGroupTypeParam(folderTable, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(scanTable, index, relation, _normalGroupTypeValue, ScanGroupPbID);
            }
        }

        /// <summary>
        /// Sets each group named by deleted background-list rows back to normal, along with its
        /// folder and scan rows. Attached tables are not touched.
        /// </summary>
        private void DeleteBGList(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var folderTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId, template).Table2D.TableParams;
            var scanTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId, template).Table2D.TableParams;
            var deleteRowList = new List<RowItemParam>();
            if (args is DeleteRowArgs)
            {
                var deleteArgs = args as DeleteRowArgs;
                deleteRowList.Add(deleteArgs.DeletedRow);
            }
            else
            {
                // The check above makes anything other than DeleteRowArgs a BatchDeleteRowArgs
                // here.
                var deleteArgs = args as BatchDeleteRowArgs;
                deleteRowList.AddRange(deleteArgs.DeletedRows);
            }

            foreach (var deleteRow in deleteRowList)
            {
                // Removing a background row sets its group back to normal, and its folder and
                // scan rows follow.
                var param = deleteRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.BGListGroupIndex).ParamId);
                int index = _noneValue;
                if (!int.TryParse(param.Value, out index) || index < 0)
                {
                    continue;
                }

                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                if (groupStatusRow == null)
                {
                    continue;
                }

                var groupTypeParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                //组变为normal组
                groupTypeParam.SetRamValue(_normalGroupTypeValue.ToString(), false);

                UpdateGroupTypeParam(folderTable, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(scanTable, index, relation, _normalGroupTypeValue, ScanGroupPbID);
            }
        }

        /// <summary>
        /// When notification-list rows are deleted, attached tables whose group or rows pointed at
        /// the deleted ids are cleared. No type cell is written, because the deleted rows' own
        /// cells are not updated.
        /// </summary>
        private void DeleteGroupList(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;

            // The deleted rows' group ids are read from the id column named by the relation, not
            // from the fixed static id used elsewhere.
            int DRANONOStaticGroupPbID = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)EnumInitiativeIndex.NTGListIdBlockIndex).ParamId;
            var deletedIndexs = new List<int>();
            if (args is DeleteRowArgs)
            {
                var deleteArgs = args as DeleteRowArgs;
                var deleteIndexParam = deleteArgs.DeletedRow.GetParamByParamId(DRANONOStaticGroupPbID);
                // index starts at 0, but it is used only when the id parameter exists and parses.
                int index = 0;
                if (deleteIndexParam != null && int.TryParse(deleteIndexParam.Value, out index))
                {
                    deletedIndexs.Add(index);
                }
            }
            else
            {
                var deleteArgs = args as BatchDeleteRowArgs;
                deleteArgs.DeletedRows.ToList().ForEach(x =>
                {
                    // In a batch delete int.Parse throws on a row with a non-numeric id, while a
                    // single delete skips it.
                    deletedIndexs.Add(int.Parse(x.GetParamByParamId(DRANONOStaticGroupPbID).Value));
                });
            }

            // The clearing below follows the same rules as in AddBGList, with the deleted ids in
            // place of the new background ids.
            var atTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId, template).Table2D;
            foreach (var table in atTable.TableParams)
            {
                var attachedProperties = table.AttachedData;
                var attachParam = attachedProperties.FirstOrDefault(p =>
                    p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableGroupIndex).ParamId));
                int groupIndex = _noneValue;
                // An unparsable table group value is read as 0 here too, because TryParse leaves 0
                // on failure.
                int.TryParse(attachParam.Value, out groupIndex);
                // Attached tables that used a deleted group are reset to None, and their rows
                // referring to it are removed with the same shifting-index loop as in AddBGList.
                if (groupIndex < 0 || deletedIndexs.Contains(groupIndex))
                {
                    // The table's group is set to None, but its range is rebuilt only by
                    // UpdateGroupListType afterwards.
                    attachParam.SetRamValue(_noneValue.ToString(), false);
                }

                for (int i = 0; i < table.RowParams.Count;)
                {
                    attachParam = table.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).ParamId);
                    groupIndex = _noneValue;
                    int.TryParse(attachParam.Value, out groupIndex);
                    if (groupIndex < 0 || deletedIndexs.Contains(groupIndex))
                    {
                        // Only matching rows are removed. Rows pointing at other groups stay in
                        // the table.
                        table.RowParams.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Handles deletion of whole attached tables. The table's own group and every group its
        /// rows referred to return to normal, along with their folder and scan rows.
        /// </summary>
        private void DeleteATGTable(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var folderTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId, template).Table2D.TableParams;
            var scanTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId, template).Table2D.TableParams;
            var deleteTableList = new List<TableParam>();
            if (args is DeleteTableArgs)
            {
                var deleteArgs = args as DeleteTableArgs;
                // A deleted table carries its own group value in AttachedData as well as its rows.
                // Either may refer to a group.
                deleteTableList.Add(deleteArgs.DeletedTable);
            }
            else
            {
                var deleteArgs = args as BatchDeleteTableArgs;
                deleteTableList.AddRange(deleteArgs.DeletedTables);
            }

            foreach (var deleteTbl in deleteTableList)
            {
                var attachedProperties = deleteTbl.AttachedData;
                // The table's group parameter must be present, since its Value is parsed without a
                // null check.
                var param = attachedProperties.FirstOrDefault(p =>
                    p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableGroupIndex).ParamId));

                int index = _noneValue;
                // The deleted table's own group returns to normal: background disabled and
                // coverage-high made editable again.
                if (int.TryParse(param.Value, out index) && index >= 0 && index != _noneValue)
                {
                    // If the table's group is missing from the notification list, the whole table
                    // is skipped, including its rows below.
                    var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (groupStatusRow == null)
                    {
                        continue;
                    }

                    var groupStatusParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                    //原来组状态变normal组
                    groupStatusParam.SetRamValue(_normalGroupTypeValue.ToString(), false);

                    UpdateGroupTypeParam(folderTable, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                    UpdateGroupTypeParam(scanTable, index, relation, _normalGroupTypeValue, ScanGroupPbID);

                    //Backgournd组关联改为Disable
                    var backgroundParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListBackgroundBlockIndex).ParamId);
                    // Background is turned off because the group no longer belongs to an attached
                    // table.
                    backgroundParam.SetRamValue(_disableValue.ToString(), false);

                    //Coverage High组关联改为Enable
                    var couParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListCOUBlockIndex).ParamId);
                    couParam.Enable = true;
                }

                // Groups referred to by the deleted table's rows also become normal.
                foreach (var deleteRow in deleteTbl.RowParams)
                {
                    // param is reused for each row's group cell, and index is reset to -1 before
                    // each parse.
                    param = deleteRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).ParamId);
                    index = _noneValue;
                    if (!int.TryParse(param.Value, out index) || index < 0)
                    {
                        continue;
                    }

                    var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (groupStatusRow == null)
                    {
                        continue;
                    }

                    var groupTypeParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                    //组变为normal组
                    groupTypeParam.SetRamValue(_normalGroupTypeValue.ToString(), false);

                    UpdateGroupTypeParam(folderTable, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                    UpdateGroupTypeParam(scanTable, index, relation, _normalGroupTypeValue, ScanGroupPbID);
                }
            }
        }


        /// <summary>
        /// Rebuilds every attached table's group range from the free groups plus that table's own
        /// group. It then copies each group's type onto the folder and scan rows that refer to it.
        /// Most branches of the event handler call it as their last step.
        /// </summary>
        private void UpdateGroupListType(ComplexLink relation, TemplateBase template)
        {
            if (relation == null || template == null)
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var attachedGroupTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableBlockIndex).BlockId, template).Table2D;
            // The free list is computed once and copied for each table. Adding one table's own
            // group to its copy does not offer that group in the other tables' ranges.
            var noUsedDic = GetNoUsedGroupListDic(relation, template);

            foreach (var table in attachedGroupTable.TableParams)
            {
                var dic = new Dictionary<int, string>();

                foreach (var x in noUsedDic)
                {
                    dic.Add(x.Key, x.Value);
                }

                var attachedProperties = table.AttachedData;
                // Each table must have the group parameter in AttachedData, because its Value is
                // read without a null check.
                var param = attachedProperties.FirstOrDefault(p =>
                    p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.AttachmentTableGroupIndex).ParamId));

                // A value of exactly -1 is treated as none without parsing; any other non-numeric
                // value throws from int.Parse.
                int index = param.Value == _noneValue.ToString() ? _noneValue : int.Parse(param.Value);
                // This branch also maps any negative value other than -1 to -1.
                if (index < 0 || index == _noneValue)
                {
                    index = _noneValue;
                }
                else
                {
                    var groupStatusParam = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (groupStatusParam == null)
                    {
                        // If the table points at a group id missing from the notification list,
                        // the table is skipped and keeps its old range and value.
                        continue;
                    }

                    // The display text is the UiValue of the notification row's parameter with the
                    // id at NTGListBlockIndex, the same text GetNoUsedGroupListDic uses.
                    var groupUIValue = groupStatusParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).ParamId);

                    // The table's own group is normally association type and so absent from the
                    // free list; it is added back so the current selection stays valid in the
                    // range.
                    if (dic.ContainsKey(index))
                    {
                        dic[index] = groupUIValue.UiValue;
                    }
                    else
                    {
                        dic.Add(index, groupUIValue.UiValue);
                    }
                }

                // Sorting by group id keeps the range order stable, e.g. free ids 3 and 1 plus
                // current 2 give None, 1, 2, 3.
                dic = dic.OrderBy(p => p.Key).ToDictionary(p => p.Key, p => p.Value);
                var dicSource = new Dictionary<string, string>();
                // None (-1) is always the first entry, so falling back to the first key below
                // resets the value to None.
                dicSource.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

                foreach (var p in dic)
                {
                    dicSource.Add(p.Key.ToString(), p.Value);
                }

                // The range is replaced before the value is set. Example: free groups {1: "A"} and
                // a table at -1 give the range -1 None, 1 A, and the value stays -1.
                param.SetRange(dicSource, true);

                // When the current value is not in the rebuilt range, the parameter falls back to
                // None instead of keeping a value the range no longer offers.
                if (!dicSource.ContainsKey(index.ToString()))
                {
                    param.SetRamValue(dicSource.Keys.FirstOrDefault(), false);
                }
                else
                {
                    param.SetRamValue(index.ToString(), false);
                }

            }


            // The folder and scan blocks are fetched only for the second pass, after all attached
            // ranges are set.
            var folderTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId, template).Table2D.TableParams;
            var scanTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.ScanListBlockIndex).BlockId, template).Table2D.TableParams;

            // Second pass copies each group's type onto every folder and scan row that refers to
            // that group id. Rows with a negative or unparsable id, or with type 0 (normal), are
            // skipped here, so rows are set back to normal only by the explicit handlers.
            foreach (var row in ntgTable.RowParams)
            {
                // This pass matches groups by the fixed id column StaticGroupPbID, while
                // GetNoUsedGroupListDic reads ids from the column registered at
                // NTGListIdBlockIndex.
                var param = row.GetParamByParamId(StaticGroupPbID);
                int index = 0;
                if (!int.TryParse(param.Value, out index) || index < 0)
                {
                    continue;
                }

                var typeParam = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                int groupType = 0;
                // Example: a group with id 6 and type 2 sets type "2" on every folder and scan row
                // whose group is 6.
                if (!int.TryParse(typeParam.Value, out groupType) || groupType == 0)
                {
                    continue;
                }

                UpdateGroupTypeParam(folderTable, index, relation, groupType, FolderGroupPbID);
                UpdateGroupTypeParam(scanTable, index, relation, groupType, ScanGroupPbID);
            }

        }

        private Dictionary<int, string> GetNoUsedGroupListDic(ComplexLink relation, TemplateBase template)
        {
            // A group is offered for selection only while its type is normal (0); groups already
            // notification, association or background are left out. The key is the group id
            // column, so a duplicate id in the notification list throws on Add.
            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;

            var dic = new Dictionary<int, string>();

            for (int i = 0; i < ntgTable.RowParams.Count; i++)
            {
                // Rows whose type text does not parse are left out of the free list.
                var statusParam = ntgTable.RowParams[i].GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);
                int value = _noneValue;
                if (!int.TryParse(statusParam.Value, out value))
                {
                    continue;
                }

                if (_normalGroupTypeValue.Equals(value))
                {
                    // Example: rows (id 1, type 0, text A), (id 2, type 1) and (id 3, type 0, text
                    // C) give {1: A, 3: C}.
                    var mConnParam = ntgTable.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).ParamId);
                    int groupParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index.Equals((int)EnumInitiativeIndex.NTGListIdBlockIndex)).ParamId;
                    // int.Parse throws if the id cell is not numeric, unlike the TryParse used on
                    // the type cell above.
                    int groupValue = int.Parse(ntgTable.RowParams[i].GetParamByParamId(groupParamId).Value);
                    dic.Add(groupValue, mConnParam.UiValue);
                }
            }

            return dic;
        }
        /// <summary>
        /// Sets the type cell of folder or scan rows just added by copying the current type of the
        /// group each row points at. The block of the event's table decides which group and type
        /// columns are read.
        /// </summary>
        private void AddFolderGroupList(ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            if (!(args is AddRowArgs) && !(args is BatchAddRowArgs))
            {
                return;
            }

            var ntgTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == (int)EnumInitiativeIndex.NTGListBlockIndex).BlockId, template).Table;
            var addRowList = new List<RowItemParam>();
            // The columns are picked from the event's table: the folder list block selects the
            // folder columns, and any other block selects the scan columns.
            int paramId, currentTypeIndex;
            if (args is AddRowArgs)
            {
                var addArgs = args as AddRowArgs;
                addRowList.Add(addArgs.CurrentRow);
                if (addArgs.CurrentTable.BlockID.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId))
                {
                    paramId = FolderGroupPbID;
                    currentTypeIndex = (int)EnumPassivityIndex.FolderListTypeBlockIndex;
                }
                else
                {
                    paramId = ScanGroupPbID;
                    currentTypeIndex = (int)EnumPassivityIndex.ScanListTypeBlockIndex;
                }
            }
            else
            {
                var addArgs = args as BatchAddRowArgs;
                // A batch add takes the last AddCount rows, newest first, as in AddATGList.
                for (int i = 0; i < addArgs.AddCount; i++)
                {
                    if (i < addArgs.CurrentTable.RowParams.Count)
                    {
                        addRowList.Add(addArgs.CurrentTable.RowParams[addArgs.CurrentTable.RowParams.Count - 1 - i]);
                    }
                }
                if (addArgs.CurrentTable.BlockID.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.FolderListBlockIndex).BlockId))
                {
                    paramId = FolderGroupPbID;
                    currentTypeIndex = (int)EnumPassivityIndex.FolderListTypeBlockIndex;
                }
                else
                {
                    paramId = ScanGroupPbID;
                    currentTypeIndex = (int)EnumPassivityIndex.ScanListTypeBlockIndex;
                }
            }
            foreach (var addRow in addRowList)
            {
                // A new folder or scan row takes its type from the referenced group's current
                // type; rows with a negative or unknown group keep their existing type.
                var param = addRow.GetParamByParamId(paramId);
                int index = _noneValue;
                if (!int.TryParse(param.Value, out index) || index < 0)
                {
                    continue;
                }

                var groupStatusRow = ntgTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                if (groupStatusRow == null)
                {
                    continue;
                }

                var groupTypeParam = groupStatusRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == (int)EnumPassivityIndex.NTGListGTBlockIndex).ParamId);

                var typeParam = addRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == currentTypeIndex).ParamId);
                // The group's type text is copied as it is, so a group of type 0 also makes the
                // row normal. UpdateGroupListType, by contrast, skips type 0.
                typeParam.SetRamValue(groupTypeParam.Value, false);

            }
        }


        #endregion
    }
}
