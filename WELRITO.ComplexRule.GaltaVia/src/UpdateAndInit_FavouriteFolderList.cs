/*
 * Keeps the rows of a block of favourite tables in line with the contact tables they point to.
 * Those are phone contacts, conventional digital, analog and XPT channels, trunk subgroup tables
 * and MPTT contacts. AppliedPassivityParamRule picks a path from the update source: a null args
 * initialises every favourite table, a batch add into the favourite block first derives stored IDs
 * for the new last row, and many table changes trigger a refresh of all favourite tables.
 * Initialisation (the Init* methods) reads a row's stored position and copies the target row's
 * lasting ID into the favourite row. Refresh (the Update* methods) works the other way: it finds
 * the target by that ID, rewrites the position, and removes the entry when the target is gone.
 * Both sides dispatch on the category codes "0" trunking, "1" conventional, "3" phone and "4"
 * MPTT, share the passivity and initiative indexes of the ComplexLink config, and set the sub-type
 * and contact dropdowns to single-entry ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using WELRITO.Special;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link rule that keeps the favourite tables in line with the contact tables. Passivity 0 is
    /// the category, 1 the sub-type, 2 the contact index or ID, 3 the contact virtual ID, and 4 the
    /// trunk subgroup table's unique ID.
    /// </summary>
    public class UpdateAndInit_FavouriteFolderList : ComlpexRuleBase
    {
        /// <summary>
        /// Overrides that give this rule its fixed link type, product type and serial number.
        /// </summary>
        public override int GetLinkType()
        {
            return 2065;

        }

        
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Mc;
        }

        public override void SetSerialNumber()
        {
            this.SerialNumber = 1;
        }


        /// <summary>
        /// Entry point for the link. It returns null on every path, and the work is done by editing
        /// the favourite rows in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(

        ICollection<ParamBase> initiativeParamBases,
        ICollection<ParamBase> passivityParamBases,
        ComplexLink relation,
        BaseSourceArgs args, TemplateBase template = null)
        {
            // With no params on either side or no passivity config, there is nothing to link.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            // Set by the branches below and checked once at the end, so a single call runs at most
            // one full refresh however the source is matched.
            bool needUpdateListSelect = false;

            //定义一个凭借显示参数的对象
            PassivityParam GroupTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);            
            // A null args marks the initial load. Every favourite table is initialised, and no row
            // is removed, since the Init* helpers never delete rows.
            if (args == null)
            {
                // Batch add is switched off on every favourite table before the tables are
                // initialised.
                SetCustomCanBatchAdd(relation, template);
                // Passivity 0's block is the favourite block, and its Table2D holds one TableParam
                // per favourite table.
                BlockData FavouriteTableData = BlockDataFactory.Instance.FindBlockData(GroupTypeConfig.BlockId, template);

                //复杂链路初始化
                if (FavouriteTableData == null || FavouriteTableData.Table2D.TableParams == null)
                {
                    return null;
                }
                // Each favourite table is initialised on its own, with args passed through as
                // null.
                foreach (TableParam FavouriteTable in FavouriteTableData.Table2D.TableParams)
                {

                    Init_FavouriteFolderList(FavouriteTable, relation, args, template);
                }
                return null;
            }


            //第一种更新策略，批量增加时，对联动影响位置做更新处理，例如公共TableID和行数，地址
            if (args.Source == UpdateSource.Add_Table_Row_Of_Batch)
            {
                // The cast result is used only in the favourite-block branch, where
                // UpdateFavouriteListId reads CurrentTable from it.
                BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                // The favourite table itself grew, so IDs are derived for the new row before the
                // refresh.
                if (args.GetBlockId() == GroupTypeConfig.BlockId)
                {
                    //批量增加后，需要重新处理行分组和列表的关系
                    UpdateFavouriteListId(batchAddRowArgs, relation, template);
                    // UpdateFavouriteListId must run before this refresh. The refresh removes any
                    // conventional or trunking entry whose stored virtual ID has no match, so a
                    // new row without a derived ID could be deleted.
                    needUpdateListSelect = true;
                }
                else if (args.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                {
                    // A batch add into the initiative 14 block only triggers the refresh, and no
                    // IDs are derived for that block's rows.
                    needUpdateListSelect = true;

                }
            }
            //第二种更新就算，增加一个表格
            else if (args.Source == UpdateSource.Add_Row)
            {
                // AddTable is the newly added favourite table, and only its first row is reset
                // here.
                AddTableArgs addTableRowArgs = args as AddTableArgs;
                // A favourite table was added. Batch add is turned off again across all tables,
                // and the new table's first row gets defaults and its dropdowns. The other tables'
                // rows are not refreshed here.
                if (args.GetBlockId() == GroupTypeConfig.BlockId)
                {
                    SetCustomCanBatchAdd(relation, template);
                    // resetRowData runs before Init_FavouriteFolderList, as in the empty-table
                    // case of Update_FavouriteFolderList. This way initialisation parses the
                    // sub-type and contact index that were just written.
                    resetRowData(addTableRowArgs.AddTable.RowParams.FirstOrDefault(), relation, template);
                    Init_FavouriteFolderList(addTableRowArgs.AddTable, relation, args, template);
                }
            }
            //第三种更新策略，单项编辑时刷新列表
            else if (args.Source == UpdateSource.SingleEdit)
            {
                // Only single edits in the initiative 14 block refresh the list. Single edits in
                // the favourite tables themselves or in the contact tables do not.
                if (args.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)
                {
                    needUpdateListSelect = true;
                }
            }
            //第四种更新策略，表格行变化时刷新列表
            else if (args.Source == UpdateSource.TableRowNumberChanged ||
                args.Source == UpdateSource.BatchDelete ||
                args.Source == UpdateSource.OverWriteData ||
                args.Source == UpdateSource.MoveUpOrDown ||
                args.Source == UpdateSource.Delete_Row_Of_Batch ||
                args.Source == UpdateSource.TemplateInit ||
                args.Source == UpdateSource.DeleteController||
                args.Source == UpdateSource.Module_Chanel_Setting || args.Source == UpdateSource.Module_ChannelCountry_setting_Ta)
            {
                // For these sources the block ID is not checked, so a change in any block
                // refreshes every favourite table.
                needUpdateListSelect = true;
            }

            if (needUpdateListSelect)
            {
                // Refresh runs after any ID derivation above, so the new row already carries the
                // virtual ID that the refresh matches on.
                Update_FavouriteFolderList( relation, args, template);
            }
            // Every path returns null. Callers get nothing back, and the effects are the in-place
            // edits on the favourite rows.
            return null;
        }

        

        //为新增的默认行设置类型、联系人索引和虚拟ID
        private void resetRowData(RowItemParam row, ComplexLink relation, TemplateBase template)
        {
            // Callers pass FirstOrDefault of a table's rows, so an empty table gives null and
            // nothing is written.
            if (row == null)
            {
                return;
            }
            // Passivity 1 is the sub-type, 2 the contact index and 3 the contact virtual ID. These
            // three params of the given row are overwritten.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIdParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIdVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase Type = row.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactId = row.GetParamByParamId(ContactIdParamConfig.ParamId);
            ParamBase GPSPriority = row.GetParamByParamId(ContactIdVirtualIdConfig.ParamId);
            // Initiative 2 locates the digital contact table, initiative 3 is the param copied as
            // the virtual ID, and initiative 22 is a flag on each digital row.
            InitiativeParam conventionData = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);     
            InitiativeParam priorityConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);     
            InitiativeParam conventionList = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 22);     
            BlockData conventionGroupData = BlockDataFactory.Instance.FindBlockData(conventionData.BlockId, template);
            // The sub-type takes the param's own default, the Chinese one when the current
            // language is Chinese and the English one otherwise.
            Type.SetRamValue(LanguageSetting.CurrentLanguage == Language.Chinese ? Type.DefaultValueCn : Type.DefaultValueEn);
            // The first digital row whose initiative 22 flag is "0" is chosen. Example: if rows 0
            // and 1 read "1" and row 2 reads "0", row 2 is taken.
            RowItemParam tempRow = conventionGroupData.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(conventionList.ParamId).Value == "0");
            // With no eligible digital row, only the sub-type has been set, and the contact index
            // and virtual ID keep whatever the row held.
            if (tempRow == null)
            {
                return;
            }
            // The contact index is the chosen row's position as a string, "2" in the example
            // above. GPSPriority is the passivity 3 param, and it gets the initiative 3 value that
            // UpdateConventionData later matches on.
            ContactId.SetRamValue(conventionGroupData.Table.RowParams.IndexOf(tempRow).ToString());
            GPSPriority.SetRamValue(tempRow.GetParamByParamId(priorityConfig.ParamId).Value);
        }



        //禁止表格自定义批量增加
        private void SetCustomCanBatchAdd(ComplexLink relation, TemplateBase template)
        {
            // Passivity 0 names the favourite block, the same lookup used by every method here.
            PassivityParam GroupTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
             

            BlockData FavouriteTableData = BlockDataFactory.Instance.FindBlockData(GroupTypeConfig.BlockId, template);
            // Only Table2D is checked for null here, while the other favourite-block lookups check
            // Table2D.TableParams.
            if (FavouriteTableData == null ||FavouriteTableData.Table2D == null )
            {
                return;
            }
            foreach (TableParam FavouriteTable in FavouriteTableData.Table2D.TableParams)
            {
                // Every favourite table in the block gets the same setting, including ones that
                // are not being changed at that moment.
                FavouriteTable.CanCustomBatchAdd = false;
            }
        }



        //更新组的TableId

        private void UpdateFavouriteListId(BatchAddRowArgs batchAddRowArgs, ComplexLink relation, TemplateBase template)
        {
            // Only the favourite block's category param (passivity 0) is read here to choose which
            // IDs to derive.
            PassivityParam GroupTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            // The last row of the table that grew is taken as the batch-added row.
            RowItemParam FavouriteRow = batchAddRowArgs.CurrentTable.RowParams.LastOrDefault();
            ParamBase type = FavouriteRow.GetParamByParamId(GroupTypeConfig.ParamId);
            // Only conventional ("1") and trunking ("0") entries need derived IDs. Phone and MPTT
            // entries already hold the target's ID in their contact param, which is what
            // UpdateApData and UpdatePocData match on.
            if (type.Value.Equals("1"))
            {
                UpdateConventionId(FavouriteRow, relation, template);
            }
            else if (type.Value.Equals("0"))
            {
                UpdateTrunkId(FavouriteRow, relation, template);
            }
        }


        //更新常规对讲组的ID
        private void UpdateConventionId(RowItemParam FavouriteRow, ComplexLink relation, TemplateBase template)
        {
            // The contact index is read as a row position, and the matching row's virtual ID is
            // copied into passivity 3.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase type = FavouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactIndexPb = FavouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);
            ParamBase ContactindexVirtualIdPb = FavouriteRow.GetParamByParamId(ContactIndexVirtualIdConfig.ParamId);
            int index = 0;
            // A non-numeric contact index leaves the stored virtual ID unchanged.
            if (!int.TryParse(ContactIndexPb.Value, out index)) return;
            // Sub-type "0" reads the digital table (initiative 2 block, initiative 3 param), "1"
            // the analog table (initiatives 4 and 5) and "2" the XPT table (initiatives 6 and 7).
            // Any other sub-type, "255" included, writes nothing.
            if (type.Value.Equals("0"))
            {
                Dictionary<int, string> tempRowValues = new Dictionary<int, string>();
                InitiativeParam digitalIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                InitiativeParam digitalVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                BlockData digitalGroupData = BlockDataFactory.Instance.FindBlockData(digitalIdConfig.BlockId, template);
                // The index is used directly as a row position, so it must be below that table's
                // row count. Example: contact index "3" reads the fourth row.
                ParamBase digitalVirtualId = digitalGroupData.Table.RowParams[index].GetParamByParamId(digitalVIdConfig.ParamId);
                if (digitalVirtualId == null) return;
                ContactindexVirtualIdPb.SetRamValue(digitalVirtualId.Value);
            }

            // Same copy for an analog entry, using initiative 5's param of the analog row at the
            // stored position.
            if (type.Value.Equals("1"))
            {
                Dictionary<int, string> tempRowValues = new Dictionary<int, string>();
                InitiativeParam analogIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
                InitiativeParam analogVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
                BlockData analogGroupData = BlockDataFactory.Instance.FindBlockData(analogIdConfig.BlockId, template);
                ParamBase analogVirtualId = analogGroupData.Table.RowParams[index].GetParamByParamId(analogVIdConfig.ParamId);
                if (analogVirtualId == null) return;
                ContactindexVirtualIdPb.SetRamValue(analogVirtualId.Value);
            }

            // Same copy for an XPT entry, using initiative 7's param of the XPT row at the stored
            // position.
            if (type.Value.Equals("2"))
            {
                Dictionary<int, string> tempRowValues = new Dictionary<int, string>();
                InitiativeParam XPTIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
                InitiativeParam XPTVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
                BlockData XPTGroupData = BlockDataFactory.Instance.FindBlockData(XPTIdConfig.BlockId, template);
                ParamBase XPTVirtualId = XPTGroupData.Table.RowParams[index].GetParamByParamId(XPTVIdConfig.ParamId);
                if (XPTVirtualId == null) return;
                ContactindexVirtualIdPb.SetRamValue(XPTVirtualId.Value);
            }
        }

        //更新集群对讲组的ID
        private void UpdateTrunkId(RowItemParam favouriteRow, ComplexLink relation, TemplateBase template)
        {
            // Two IDs are derived for a trunking row. Passivity 4 gets the subgroup table's unique
            // ID, and passivity 3 gets the contact virtual ID built from the chosen row of that
            // table.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam dTableId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase type = favouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase contactIndex = favouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);
            ParamBase deparmentId = favouriteRow.GetParamByParamId(dTableId.ParamId);
            ParamBase ContactindexVirtualIdPb = favouriteRow.GetParamByParamId(ContactIndexVirtualIdConfig.ParamId);
            InitiativeParam trunkGroupTableIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);//集群表单的唯一ID
            InitiativeParam subGroupTableTrueIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);//表格的唯一ID

            int subGroupRowIndex = 0;
            int deparmentIndex = 0;
            // The sub-type holds the trunk table's position and the contact index holds the row's
            // position. Both must parse as integers, or nothing is written. Example: sub-type "2"
            // and contact index "5" mean table 2, row 5.
            if (!int.TryParse(contactIndex.Value, out subGroupRowIndex) || !int.TryParse(type.Value, out deparmentIndex)) return;

            // deparmentIndex must be a valid position in Table2D.TableParams.
            TableParam trunkSubGroupTableData = BlockDataFactory.Instance.FindBlockData(trunkGroupTableIdConfig.BlockId, template).Table2D.TableParams[deparmentIndex];

            if (trunkSubGroupTableData == null || trunkSubGroupTableData.RowParams == null)
            {
                return;
            }
            // The table's unique ID is the attached-data param whose Id equals initiative 9's
            // ParamId. Without it, neither passivity 4 nor passivity 3 is written.
            ParamBase subTableId = trunkSubGroupTableData.AttachedData.FirstOrDefault(x => x.Id == subGroupTableTrueIdConfig.ParamId);
            if (subTableId == null) return;
            // This is the value UpdateTrunkData later uses to find the table again after tables
            // move.
            deparmentId.SetRamValue(subTableId.Value);

            // subGroupRowIndex must be a valid row of that table.
            ParamBase trutkSubTableTrueId = trunkSubGroupTableData.RowParams[subGroupRowIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);
            ParamBase trutkSubTableId = trunkSubGroupTableData.RowParams[subGroupRowIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
            ParamBase trutkSubTableNodeId = trunkSubGroupTableData.RowParams[subGroupRowIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);
            if (trutkSubTableTrueId == null || trutkSubTableId == null || trutkSubTableNodeId == null) return;
            // The virtual ID combines params 10 and 8 by Value and param 11 by UiValue.
            // InitTrunkData and UpdateTrunkData build it the same way, so the three results
            // compare equal.
            string contactVirtualId = DialBaseHelper.GetContactVirtualId(trutkSubTableTrueId.Value, trutkSubTableId.Value, trutkSubTableNodeId.UiValue);
            ContactindexVirtualIdPb.SetRamValue(contactVirtualId);
        }



        //更新所有表格数据，增加，删除，大小变化时
        private void Update_FavouriteFolderList(
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // A full refresh of the favourite block. It runs across all favourite tables, not only
            // the one named in args.
            PassivityParam GroupTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            BlockData FavouriteTableData = BlockDataFactory.Instance.FindBlockData(GroupTypeConfig.BlockId, template);
            // If the favourite block or its tables are missing, nothing is refreshed and no
            // default rows are added.
            if (FavouriteTableData == null || FavouriteTableData.Table2D.TableParams == null)
            {
                return;
            }
            
            foreach (TableParam FavouriteTable in FavouriteTableData.Table2D.TableParams)
            {

                // Rows are walked from last to first because the Update* helpers may remove the
                // current row from this table. Going backwards keeps the indexes of rows not yet
                // visited valid.
                for (int i = FavouriteTable.RowParams.Count - 1; i >= 0; i--)
                {
                    // Dispatch is on the category param (passivity 0). Rows with any other
                    // category value are left as they are and never removed.
                    ParamBase type = FavouriteTable.RowParams[i].GetParamByParamId(GroupTypeConfig.ParamId);
                    if (type.Value.Equals("3"))
                    {
                        // Phone entries are matched by the stored contact ID.
                        UpdateApData(FavouriteTable.RowParams[i], FavouriteTable, relation, args, template);
                    }
                    else if (type.Value.Equals("1"))
                    {
                        // Conventional entries are matched by the stored virtual ID in passivity
                        // 3.
                        UpdateConventionData(FavouriteTable.RowParams[i], FavouriteTable, relation, args, template);
                    }
                    else if (type.Value.Equals("0"))
                    {
                        // Trunking entries are matched by the stored table ID in passivity 4 and
                        // the virtual ID in passivity 3.
                        UpdateTrunkData(FavouriteTable.RowParams[i], FavouriteTable, relation, template);
                    }
                    else if (type.Value.Equals("4"))
                    {
                        // MPTT entries are matched by the stored contact ID, like phone entries
                        // but in the initiative 19 table.
                        UpdatePocData(FavouriteTable.RowParams[i], FavouriteTable, relation, args, template);
                    }
                }

                // A favourite table is never left empty after a refresh. When every row was
                // dropped, a default row is added, filled by resetRowData and then initialised.
                // The order matters because initialisation reads the sub-type and contact index
                // that resetRowData writes.
                if (!FavouriteTable.RowParams.Any())
                {
                    FavouriteTable.AddDefaultRow(true);
                    resetRowData(FavouriteTable.RowParams.FirstOrDefault(), relation, template);
                   
                    Init_FavouriteFolderList(FavouriteTable, relation, args, template);
                }
            }

        }


        /// <summary>
        /// For an MPTT entry, the contact value is the contact's ID in the initiative 19 table, not
        /// a row index, so it stays valid when rows move. The entry is removed only when no row has
        /// that ID. The dropdown lists just that ID, labelled with the initiative 20 value. If the
        /// contact param or the table is missing, the row is left untouched.
        /// </summary>
        private void UpdatePocData(RowItemParam FavouriteRow, TableParam Favouritetable, ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Passivity 1 (sub-type) and passivity 2 (contact) are the only favourite params this
            // method touches.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);

            InitiativeParam PocIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19);
            InitiativeParam PocVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 20);
            BlockData ApTableData = BlockDataFactory.Instance.FindBlockData(PocIdConfig.BlockId, template);

            ParamBase type = FavouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactindexPb = FavouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);

            // A missing contact param, a missing MPTT block or a null contact value returns here
            // without removing the row.
            if (ContactindexPb == null || ApTableData == null || ContactindexPb.Value == null)
            {
                return;
            }
            // The first MPTT row whose initiative 19 value equals the stored contact value wins,
            // so with duplicate IDs the earlier row supplies the label.
            RowItemParam tempRow = ApTableData.Table.RowParams.FirstOrDefault(x =>
           x.GetParamByParamId(PocIdConfig.ParamId).Value.Equals(ContactindexPb.Value));


            if (tempRow == null)
            {
                // Removing from the table being walked backwards in Update_FavouriteFolderList
                // keeps the loop's next index valid.
                Favouritetable.RowParams.Remove(FavouriteRow);
                return;
            }
            string name = tempRow.GetParamByParamId(PocVIdConfig.ParamId).Value;
            // A new dictionary is built for each call, so Add never sees a duplicate key.
            Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
            Dictionary<string, string> tempTypeValues = new Dictionary<string, string>();
            tempTypeValues.Add("0", LanguagePackage.FindKey("MPTTContact"));
            tempRowValues.Add(ContactindexPb.Value, name);
            // The only key offered is the stored ID itself, so the dropdown holds exactly the
            // current value. The value is not rewritten.
            ContactindexPb.SetRange(tempRowValues);

            // The sub-type dropdown becomes the single key "0" with the MPTT contact label,
            // whatever the sub-type value holds.
            type.SetRange(tempTypeValues);
        }

        /// <summary>
        /// Refresh rule for a trunking favourite. Passivity 4 holds the unique ID of a trunk
        /// subgroup table, and passivity 3 holds the contact virtual ID. Both are matched afresh,
        /// so the entry follows its table and row when they move. The sub-type is rewritten to the
        /// table's current position and the contact index to the row's position. Example: a
        /// department ID found on the table at position 2 and a virtual ID found on its row 5 give
        /// sub-type "2" and contact index "5". The entry is removed if the table is gone, if its
        /// position is not in the trunk group list (initiative 21), or if no row matches.
        /// </summary>
        private void UpdateTrunkData(RowItemParam favouriteRow, TableParam favouritetable, ComplexLink relation, TemplateBase template)
        {
            // Passivity 1 becomes the table position, 2 the row position, 3 the matched virtual ID
            // and 4 the table's unique ID.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            PassivityParam deparmentVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            ParamBase type = favouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactindexPb = favouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);
            ParamBase deparmentVirtualIdPb = favouriteRow.GetParamByParamId(deparmentVirtualIdConfig.ParamId);
            ParamBase ContactindexVirtualIdPb = favouriteRow.GetParamByParamId(ContactIndexVirtualIdConfig.ParamId);
            InitiativeParam trunkGroupTableIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);//集群表单的唯一ID
            InitiativeParam subGroupTableIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
            InitiativeParam subGroupListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 21);

            // The values of initiative 21 are table positions as strings. They are compared below
            // with indexA.ToString().
            var ContactList = BlockDataFactory.Instance.FindBlockData(subGroupListConfig.BlockId, template).Table.RowParams.Select(x => x.GetParamByParamId(subGroupListConfig.ParamId).Value);
            int subGroupRowIndex = 0;
            if (!int.TryParse(ContactindexPb.Value, out subGroupRowIndex)) return;
            // Initiative 8's block holds the trunk subgroup tables as Table2D.TableParams, the
            // same block UpdateTrunkId and InitTrunkData index by position.
            BlockData trunkSubGroupData = BlockDataFactory.Instance.FindBlockData(trunkGroupTableIdConfig.BlockId, template);

            // A table matches when its attached-data param with initiative 9's ParamId equals the
            // stored passivity 4 value. The first match wins.
            TableParam trunkSubGroupTableData = trunkSubGroupData.Table2D.TableParams.FirstOrDefault(x =>
            x.AttachedData.FirstOrDefault(u => u.Id == subGroupTableIdConfig.ParamId).Value.Equals(deparmentVirtualIdPb.Value));


            if (trunkSubGroupTableData == null)
            {
                favouritetable.RowParams.Remove(favouriteRow);
                return;
            }

            // The table's current position in the list, which can differ from the stored sub-type
            // once tables have been added, removed or moved.
            var indexA = trunkSubGroupData.Table2D.TableParams.IndexOf(trunkSubGroupTableData);
            if (!ContactList.Contains(indexA.ToString()))
            {
                favouritetable.RowParams.Remove(favouriteRow);
                return;
            }

            Dictionary<string, string> tempRowValues = new Dictionary<string, string>();

            // The dropdown key is the table position and its label is the table's Name. Example:
            // position 2 gives the single entry "2" with that table's name.
            tempRowValues.Add(indexA.ToString(), trunkSubGroupTableData.Name);

            type.SetRange(tempRowValues);
            // The range and the value use the same key string, so the sub-type selects the one
            // entry just offered.
            type.SetRamValue(indexA.ToString());

            RowItemParam tempRow = null;
            int index = 0;
            // Rows are tried in order, and the first row whose rebuilt virtual ID equals passivity
            // 3 is taken.
            foreach (RowItemParam cd in trunkSubGroupTableData.RowParams)
            {
                ParamBase trutkSubTableTrueId = cd.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);
                ParamBase trutkSubTableId = cd.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
                ParamBase trutkSubTableNodeId = cd.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);
                // If a row lacks any of the three ID params, the method returns here and leaves
                // the favourite row unchanged rather than removing it.
                if (trutkSubTableTrueId == null || trutkSubTableId == null || trutkSubTableNodeId == null) return;
                // This is the same three-part key used by UpdateTrunkId and InitTrunkData: params
                // 10 and 8 by Value, and param 11 by UiValue. A match needs all three to agree.
                string contactVirtualId = DialBaseHelper.GetContactVirtualId(trutkSubTableTrueId.Value, trutkSubTableId.Value, trutkSubTableNodeId.UiValue);
                if (ContactindexVirtualIdPb.Value.Equals(contactVirtualId))
                {
                    tempRow = cd;
                    // The contact label is the row's first virtual param. When the row has none,
                    // the dropdown range is left as it was, but the value is still updated.
                    VirtualParam trunkSubGroupVirtualIdParam = cd.VirtualParams.FirstOrDefault();
                    if (trunkSubGroupVirtualIdParam != null)
                    {
                        Dictionary<string, string> tempValues = new Dictionary<string, string>();
                        tempValues.Add(index.ToString(), trunkSubGroupVirtualIdParam.Value);

                        ContactindexPb.SetRange(tempValues);
                    }
                    // The contact index becomes the matched row's position, so it follows the row
                    // when rows above it are added or removed.
                    ContactindexPb.SetRamValue(index.ToString());
                    break;
                }
                // The counter only advances past rows that do not match, so at a match it equals
                // the row's position. Example: a match on the third row gives "2".
                index++;
            }

            // This is reached with no match only after the loop has run through every row of the
            // table.
            if (tempRow == null)
            {
                favouritetable.RowParams.Remove(favouriteRow);

            }
        }

        /// <summary>
        /// Refresh rule for a conventional favourite. The stored virtual ID in passivity 3 is the
        /// stable key. The contact index in passivity 2 is recomputed from where that ID now sits
        /// in the digital, analog or XPT table, and the entry is removed when the ID is gone.
        /// Example: if the ID is now found at row 4, the contact dropdown becomes the single entry
        /// "4" labelled with that row's ID, and the value becomes "4".
        /// </summary>
        private void UpdateConventionData(RowItemParam row, TableParam table, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            // Passivity 3 (virtual ID) is only read here. Passivity 2 (contact index) and the
            // sub-type range are rewritten from the matched row.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase type = row.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase contactIndex = row.GetParamByParamId(ContactIndexParamConfig.ParamId);
            ParamBase contactVirtualIdParam = row.GetParamByParamId(ContactIndexVirtualIdConfig.ParamId);
            // Sub-type codes are "0" digital, "1" analog, "2" XPT and "255" none, matching the
            // labels set in each branch.
            if (type.Value.Equals("0"))
            {
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                InitiativeParam digitalIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                InitiativeParam digitalVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                InitiativeParam conventionVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 22);
                BlockData digitalGroupData = BlockDataFactory.Instance.FindBlockData(digitalIdConfig.BlockId, template);
                // The first digital row whose initiative 3 value equals the stored virtual ID
                // wins. resetRowData, UpdateConventionId and InitConventionData all fill passivity
                // 3 from this same param.
                RowItemParam digitalRow = digitalGroupData.Table.RowParams.FirstOrDefault(x =>
                x.GetParamByParamId(digitalVIdConfig.ParamId).Value.Equals(contactVirtualIdParam.Value)
               );

                if (digitalRow == null)
                {
                    table.RowParams.Remove(row);
                    return;
                }
                // A digital contact whose initiative 22 param reads "1" is also dropped.
                // resetRowData likewise only picks rows where this param is "0".
                if (digitalRow.GetParamByParamId(conventionVIdConfig.ParamId).Value.Equals("1"))
                {
                    table.RowParams.Remove(row);
                    return;
                }
                // The dropdown label is the digital row's initiative 2 value.
                ParamBase digitalId = digitalRow.GetParamByParamId(digitalIdConfig.ParamId);
                int index = digitalGroupData.Table.RowParams.IndexOf(digitalRow);
                // Key and value use the same position string, so the dropdown holds only the
                // selected contact.
                tempRowValues.Add(index.ToString(), digitalId.Value);
                contactIndex.SetRange(tempRowValues);
                contactIndex.SetRamValue(index.ToString());
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("0", LanguagePackage.FindKey("DigitalChannel"));
                type.SetRange(tempValues);
            }

            else if (type.Value.Equals("1"))
            {
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                InitiativeParam analogIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
                InitiativeParam analogVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
                BlockData analogGroupData = BlockDataFactory.Instance.FindBlockData(analogIdConfig.BlockId, template);
                RowItemParam analogRow = analogGroupData.Table.RowParams.FirstOrDefault(x =>
                x.GetParamByParamId(analogVIdConfig.ParamId).Value.Equals(contactVirtualIdParam.Value)
               );

                if (analogRow == null)
                {
                    table.RowParams.Remove(row);
                    return;
                }
                // For analog rows the label comes from initiative 4, and no initiative 22 flag
                // check is made.
                ParamBase analogVirtualId = analogRow.GetParamByParamId(analogIdConfig.ParamId);
                int index = analogGroupData.Table.RowParams.IndexOf(analogRow);
                tempRowValues.Add(index.ToString(), analogVirtualId.Value);
                contactIndex.SetRange(tempRowValues);
                contactIndex.SetRamValue(index.ToString());
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("1", LanguagePackage.FindKey("AnalogChannel"));
                type.SetRange(tempValues);
            }

            else if (type.Value.Equals("2"))
            {
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                InitiativeParam XPTIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
                InitiativeParam XPTVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
                BlockData XPTGroupData = BlockDataFactory.Instance.FindBlockData(XPTIdConfig.BlockId, template);
                RowItemParam XPTRow = XPTGroupData.Table.RowParams.FirstOrDefault(x =>
                x.GetParamByParamId(XPTVIdConfig.ParamId).Value.Equals(contactVirtualIdParam.Value)
               );

                if (XPTRow == null)
                {
                    table.RowParams.Remove(row);
                    return;
                }
                // For XPT rows the label comes from initiative 6, and no initiative 22 flag check
                // is made.
                ParamBase XPTVirtualId = XPTRow.GetParamByParamId(XPTIdConfig.ParamId);
                int index = XPTGroupData.Table.RowParams.IndexOf(XPTRow);
                tempRowValues.Add(index.ToString(), XPTVirtualId.Value);
                contactIndex.SetRange(tempRowValues);
                contactIndex.SetRamValue(index.ToString());
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("2", LanguagePackage.FindKey("XPTChannel"));
                type.SetRange(tempValues);
            }
            else if (type.Value.Equals("255"))
            {
                // A "255" entry points at nothing, so it is never removed. Its sub-type shows the
                // none-channel label, and its contact dropdown is the single key "0" labelled
                // none.
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("255", LanguagePackage.FindKey("NoneChannel"));
                type.SetRange(tempValues);
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                tempRowValues.Add("0", LanguagePackage.FindKey("None"));
                contactIndex.SetRange(tempRowValues);
                // The contact value is set to that single key "0" through Value rather than
                // SetRamValue.
                contactIndex.Value = tempRowValues.FirstOrDefault().Key.ToString();

            }
        }




        //更新电话联系人数据
        private void UpdateApData(
            RowItemParam FavouriteRow,
            TableParam Favouritetable,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Passivity 2 of a phone entry holds the phone contact's ID from initiative 1, not a
            // row position, and the label comes from initiative 0.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam ApIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ApNameConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // The phone contacts are read from initiative 1's block as a single Table.
            BlockData ApTableData = BlockDataFactory.Instance.FindBlockData(ApIdConfig.BlockId, template);

            ParamBase type = FavouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactindexPb = FavouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);

            // A missing contact param, a missing phone block or a null contact value returns here
            // without removing the row.
            if (ContactindexPb == null || ApTableData == null || ContactindexPb.Value == null)
            {
                return;
            }
            // The first phone row whose initiative 1 value equals the stored contact ID wins.
            RowItemParam tempRow = ApTableData.Table.RowParams.FirstOrDefault(x =>
           x.GetParamByParamId(ApIdConfig.ParamId).Value.Equals(ContactindexPb.Value));


            if (tempRow == null)
            {
                // The entry is dropped when no phone row has the stored ID.
                Favouritetable.RowParams.Remove(FavouriteRow);
                return;
            }
            // The name shown in the contact dropdown is the matched row's initiative 0 value.
            string name = tempRow.GetParamByParamId(ApNameConfig.ParamId).Value;
            Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
            Dictionary<string, string> tempTypeValues = new Dictionary<string, string>();
            tempTypeValues.Add("0", LanguagePackage.FindKey("PhoneContact"));
            tempRowValues.Add(ContactindexPb.Value, name);
            // Keyed by the stored ID, so the dropdown holds exactly the current value, and the
            // value itself is not rewritten.
            ContactindexPb.SetRange(tempRowValues);

            type.SetRange(tempTypeValues);
        }

        //初始化表格数据
        private void Init_FavouriteFolderList(
            TableParam FavouriteTable,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // A null table or row list returns before CanMove is set.
            if (FavouriteTable == null || FavouriteTable.RowParams == null)
            {
                return;
            }
            // Allows the table's rows to be moved. MoveUpOrDown is one of the sources that trigger
            // a refresh.
            FavouriteTable.CanMove = true;
            PassivityParam GroupTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            BlockData FavouriteTableData = BlockDataFactory.Instance.FindBlockData(GroupTypeConfig.BlockId, template);
            // Category "2" has no label here. The category dropdown offers trunking "0",
            // conventional "1", phone "3" and MPTT "4". The dictionary is built once before the
            // loop over rows.
            Dictionary<string, string> tempTypeValues = new Dictionary<string, string>();
            tempTypeValues.Add("0", LanguagePackage.FindKey("FavouriteTrunking"));
            tempTypeValues.Add("1", LanguagePackage.FindKey("FavouriteConvention"));
            tempTypeValues.Add("3", LanguagePackage.FindKey("PublicPhone"));
            tempTypeValues.Add("4", LanguagePackage.FindKey("MPTT"));
            // Rows are only read and rewritten here and never removed, so a forward foreach is
            // enough.
            foreach (RowItemParam FavouriteRow in FavouriteTable.RowParams)
            {
                ParamBase type = FavouriteRow.GetParamByParamId(GroupTypeConfig.ParamId);
                // The full category range is applied before dispatch. The helpers then narrow only
                // the sub-type dropdown in passivity 1, not this one.
                type.SetRange(tempTypeValues);
                // Dispatch uses the same category codes as Update_FavouriteFolderList, and rows
                // with other codes only get the category range.
                if (type.Value.Equals("3"))
                {
                    InitApData(FavouriteRow, relation, args, template);

                }
                else if (type.Value.Equals("1"))
                {
                    InitConventionData(FavouriteRow, relation, args, template);
                }
                else if (type.Value.Equals("0"))
                {
                    InitTrunkData(FavouriteRow, relation, args, template);
                }
                else if (type.Value.Equals("4"))
                {
                    InitPocData(FavouriteRow, relation, args, template);
                }

            }
        }


        /// <summary>
        /// Same lookup as UpdatePocData, but a missing contact leaves the row in place, because
        /// initialisation never removes entries.
        /// </summary>
        private void InitPocData(RowItemParam FavouriteRow, ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Passivity 1 (sub-type) and passivity 2 (contact) are the only favourite params
            // written.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);

            InitiativeParam PocIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19);
            InitiativeParam PocVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 20);
            BlockData ApTableData = BlockDataFactory.Instance.FindBlockData(PocIdConfig.BlockId, template);

            ParamBase type = FavouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactindexPb = FavouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);

            if (ContactindexPb == null || ApTableData == null || ContactindexPb.Value == null)
            {
                return;
            }
            RowItemParam tempRow = ApTableData.Table.RowParams.FirstOrDefault(x =>
           x.GetParamByParamId(PocIdConfig.ParamId).Value.Equals(ContactindexPb.Value));


            // No matching MPTT row leaves both dropdown ranges as they were.
            if (tempRow == null)
            {
                return;
            }
            string name = tempRow.GetParamByParamId(PocVIdConfig.ParamId).Value;
            Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
            Dictionary<string, string> tempTypeValues = new Dictionary<string, string>();
            tempTypeValues.Add("0", LanguagePackage.FindKey("MPTTContact"));
            tempRowValues.Add(ContactindexPb.Value, name);
            // The stored ID is the only key, labelled with initiative 20's value.
            ContactindexPb.SetRange(tempRowValues);

            type.SetRange(tempTypeValues);
        }

        /// <summary>
        /// Same lookup as UpdateApData, but a missing contact leaves the row in place, because
        /// initialisation never removes entries.
        /// </summary>
        private void InitApData(RowItemParam FavouriteRow, ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Passivity 2 is compared with the phone contacts' initiative 1 IDs, and the label
            // comes from initiative 0.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam ApIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ApNameConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData ApTableData = BlockDataFactory.Instance.FindBlockData(ApIdConfig.BlockId, template);

            ParamBase type = FavouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactindexPb = FavouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);

            if (ContactindexPb == null || ApTableData == null || ContactindexPb.Value == null)
            {
                return;
            }
            RowItemParam tempRow = ApTableData.Table.RowParams.FirstOrDefault(x =>
           x.GetParamByParamId(ApIdConfig.ParamId).Value.Equals(ContactindexPb.Value));


            // No matching phone row leaves both dropdown ranges as they were.
            if (tempRow == null)
            {

                return;
            }
            string name = tempRow.GetParamByParamId(ApNameConfig.ParamId).Value;
            Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
            Dictionary<string, string> tempTypeValues = new Dictionary<string, string>();
            tempTypeValues.Add("0", LanguagePackage.FindKey("PhoneContact"));
            tempRowValues.Add(ContactindexPb.Value, name);
            // The stored ID is the only key, labelled with the contact's name.
            ContactindexPb.SetRange(tempRowValues);

            type.SetRange(tempTypeValues);
        }

        /// <summary>
        /// Initialisation reads the stored contact index as a row position in the digital, analog
        /// or XPT table. It copies that row's virtual ID into passivity 3, which later refreshes
        /// match on. A non-numeric index stops here, and the position must lie within that table's
        /// rows.
        /// </summary>
        private void InitConventionData(RowItemParam row, ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Passivity 1 picks the source table, passivity 2 is read as a row position, and
            // passivity 3 receives that row's virtual ID.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase type = row.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase contactIndex = row.GetParamByParamId(ContactIndexParamConfig.ParamId);
            ParamBase contactVirtualIdParam = row.GetParamByParamId(ContactIndexVirtualIdConfig.ParamId);
            int index = 0;
            // The parse comes before every branch, so a "255" entry whose contact index is not
            // numeric also returns here untouched.
            if (!int.TryParse(contactIndex.Value, out index)) return;
            // Sub-type "0" reads the digital table (initiatives 2 and 3), "1" the analog table (4
            // and 5) and "2" the XPT table (6 and 7).
            if (type.Value.Equals("0"))
            {
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                InitiativeParam digitalIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                InitiativeParam digitalVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                BlockData digitalGroupData = BlockDataFactory.Instance.FindBlockData(digitalIdConfig.BlockId, template);
                // The stored contact index is used directly as the row position. Example: "3"
                // reads the fourth digital row.
                RowItemParam digitalRow = digitalGroupData.Table.RowParams[index];
                ParamBase digitalVirtualId = digitalRow.GetParamByParamId(digitalVIdConfig.ParamId);
                ParamBase digitalId = digitalRow.GetParamByParamId(digitalIdConfig.ParamId);

                // If either param is missing from that row, nothing is written, not even the
                // virtual ID.
                if (digitalVirtualId == null || digitalId == null) return;
                contactVirtualIdParam.SetRamValue(digitalVirtualId.Value);
                tempRowValues.Add(index.ToString(), digitalId.Value);
                // The contact dropdown becomes the single position key labelled with the row's
                // initiative 2 ID. Unlike UpdateConventionData, the contact value is not
                // rewritten.
                contactIndex.SetRange(tempRowValues);
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("0", LanguagePackage.FindKey("DigitalChannel"));
                type.SetRange(tempValues);
            }

            // The analog label comes from initiative 4 and the virtual ID from initiative 5 of the
            // row at the stored position.
            if (type.Value.Equals("1"))
            {
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                InitiativeParam analogIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
                InitiativeParam analogVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
                BlockData analogGroupData = BlockDataFactory.Instance.FindBlockData(analogIdConfig.BlockId, template);
                RowItemParam analogRow = analogGroupData.Table.RowParams[index];
                ParamBase analogVirtualId = analogRow.GetParamByParamId(analogVIdConfig.ParamId);
                ParamBase analogId = analogRow.GetParamByParamId(analogIdConfig.ParamId);
                if (analogVirtualId == null || analogId == null) return;
                contactVirtualIdParam.SetRamValue(analogVirtualId.Value);
                tempRowValues.Add(index.ToString(), analogId.Value);
                contactIndex.SetRange(tempRowValues);
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("1", LanguagePackage.FindKey("AnalogChannel"));
                type.SetRange(tempValues);
            }

            // The XPT label comes from initiative 6 and the virtual ID from initiative 7 of the
            // row at the stored position.
            if (type.Value.Equals("2"))
            {
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                InitiativeParam XPTIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
                InitiativeParam XPTVIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
                BlockData XPTGroupData = BlockDataFactory.Instance.FindBlockData(XPTIdConfig.BlockId, template);
                RowItemParam XPTRow = XPTGroupData.Table.RowParams[index];
                ParamBase XPTVirtualId = XPTRow.GetParamByParamId(XPTVIdConfig.ParamId);
                ParamBase XPTId = XPTRow.GetParamByParamId(XPTIdConfig.ParamId);
                if (XPTVirtualId == null || XPTId == null) return;
                contactVirtualIdParam.SetRamValue(XPTVirtualId.Value);
                tempRowValues.Add(index.ToString(), XPTId.Value);
                contactIndex.SetRange(tempRowValues);
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("2", LanguagePackage.FindKey("XPTChannel"));
                type.SetRange(tempValues);
            }
            else if (type.Value.Equals("255"))
            {
                // Same none-channel handling as UpdateConventionData's "255" branch: single-entry
                // sub-type and contact ranges, and contact value "0".
                Dictionary<string, string> tempValues = new Dictionary<string, string>();
                tempValues.Add("255", LanguagePackage.FindKey("NoneChannel"));
                type.SetRange(tempValues);
                Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
                tempRowValues.Add("0", LanguagePackage.FindKey("None"));
                contactIndex.SetRange(tempRowValues);
                contactIndex.Value = tempRowValues.FirstOrDefault().Key.ToString();

            }
        }
        //初始化集群对讲组数据
        private void InitTrunkData(
            RowItemParam FavouriteRow,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Passivity 4 gets the table's unique ID and passivity 3 the contact virtual ID. Both
            // dropdowns get single-entry ranges from the table and row at the stored positions.
            PassivityParam TypeParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam ContactIndexParamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            PassivityParam ContactIndexVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            PassivityParam deparmentVirtualIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);
            ParamBase type = FavouriteRow.GetParamByParamId(TypeParamConfig.ParamId);
            ParamBase ContactindexPb = FavouriteRow.GetParamByParamId(ContactIndexParamConfig.ParamId);
            ParamBase deparmentVirtualIdPb = FavouriteRow.GetParamByParamId(deparmentVirtualIdConfig.ParamId);
            ParamBase ContactindexVirtualIdPb = FavouriteRow.GetParamByParamId(ContactIndexVirtualIdConfig.ParamId);
            InitiativeParam trunkGroupTableIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);//集群表单的唯一ID
            InitiativeParam subGroupTableTrueIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);//唯一id    
            InitiativeParam subGroupTableIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10);//编号
            InitiativeParam subGroupTableNodeIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);//行id    
            int subGroupRowIndex = 0;
            int deparmentIndex = 0;
            InitiativeParam subGroupListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 21);//集群组列表
            // Initiative 21's rows list the trunk table positions that may be used, as strings.
            var ContactList = BlockDataFactory.Instance.FindBlockData(subGroupListConfig.BlockId, template).Table.RowParams.Select(x => x.GetParamByParamId(subGroupListConfig.ParamId).Value);
            // A sub-type that is not a listed table position falls back to the lowest listed value
            // by string comparison. This way the parse below works on a listed position.
            if (!ContactList.Contains(type.Value))
            {
                // String comparison picks the minimum. Example: a list of "10" and "2" gives "10",
                // because "1" sorts before "2".
                type.SetRamValue(ContactList.Min());
            }
            // After the fallback, the sub-type is read as the table position and the contact index
            // as the row position. Either failing to parse stops here.
            if (!int.TryParse(ContactindexPb.Value, out subGroupRowIndex) || !int.TryParse(type.Value, out deparmentIndex))
            {

                return;
            }
            BlockData trunkSubGroupData = BlockDataFactory.Instance.FindBlockData(trunkGroupTableIdConfig.BlockId, template);
            // deparmentIndex must be a valid position in Table2D.TableParams.
            TableParam trunkSubGroupTableData = trunkSubGroupData.Table2D.TableParams[deparmentIndex];
            if (trunkSubGroupTableData == null || trunkSubGroupTableData.RowParams == null)
            {
                return;
            }
            // The unique ID is the attached-data param matching initiative 9's ParamId. It is what
            // UpdateTrunkData compares against passivity 4.
            ParamBase subTableId = trunkSubGroupTableData.AttachedData.FirstOrDefault(x => x.Id == subGroupTableTrueIdConfig.ParamId);
            if (subTableId == null) return;
            Dictionary<string, string> tempRowValues = new Dictionary<string, string>();
            // The sub-type dropdown offers only the current table, labelled with its name.
            tempRowValues.Add(deparmentIndex.ToString(), trunkSubGroupTableData.Name);
            type.SetRange(tempRowValues);
            // Passivity 4 is written only after the table and its unique ID are both found.
            deparmentVirtualIdPb.SetRamValue(subTableId.Value);

            Dictionary<string, string> tempRowValue = new Dictionary<string, string>();
            // The contact label is the first virtual param of the chosen row. It is set before the
            // ID lookup, so the label is kept even if the return below is taken.
            tempRowValue.Add(subGroupRowIndex.ToString(), trunkSubGroupTableData.RowParams[subGroupRowIndex].VirtualParams.FirstOrDefault().Value);
            //给终端ID设置一个默认数据
            ContactindexPb.SetRange(tempRowValue);
            //开始给下拉赋值

            //重新获取正确的trunkSubGroupRow的值
            ParamBase trutkSubTableTrueId = trunkSubGroupTableData.RowParams[subGroupRowIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);
            // Initiative 8's ParamId is read as a row param here, while its BlockId is used above
            // to find the trunk tables.
            ParamBase trutkSubTableId = trunkSubGroupTableData.RowParams[subGroupRowIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
            ParamBase trutkSubTableNodeId = trunkSubGroupTableData.RowParams[subGroupRowIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);

            if (trutkSubTableTrueId == null || trutkSubTableId == null || trutkSubTableNodeId == null)
            {
                return;
            }
            // Built the same way as in UpdateTrunkId, so UpdateTrunkData can match this row again
            // by rebuilding the key for each row.
            string contactVirtualId = DialBaseHelper.GetContactVirtualId(trutkSubTableTrueId.Value, trutkSubTableId.Value, trutkSubTableNodeId.UiValue);
            ContactindexVirtualIdPb.SetRamValue(contactVirtualId);
        }
    }
}
