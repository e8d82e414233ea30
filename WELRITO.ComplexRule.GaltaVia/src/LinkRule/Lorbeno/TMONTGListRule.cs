/*
 * Keeps the group type stored on each row of a trigger table in step with the tables that refer to
 * those groups by index, reacting to each editing event passed to AppliedPassivityParamRule. Each
 * event is routed by its argument type and by the block it touched to one handler. The handler
 * sets the type of the referenced trigger rows to 0, 1, 2 or 4, and usually copies it at once into
 * matching rows of two passive two-dimensional tables through UpdateGroupTypeParam.
 * UpdateGroupListType then runs after every routed event to rebuild the group-index drop-downs and
 * recopy non-zero types. Blocks and parameters are found through the Index values of the
 * relation's initiative and passive collections plus three fixed parameter ids. All data is read
 * from and written to BlockDataFactory.Instance for the given template, and rows are matched by
 * comparing index values as strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using System.Windows;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// LORBENO_System.MONT_G
    /// </summary>
    public class TMONTGListRule : ComlpexRuleBase
    {
        /// <summary>
        /// Values written to a trigger row's type parameter (passive Index 2). 0 marks a group as
        /// unused and is the only type listed as a free option in the drop-downs. 1 is set when a
        /// group is selected in a sub-table's drop-down, 2 when a row is added to the initiative
        /// Index 0 block and 4 when a row is added to the initiative Index 1 block.
        /// </summary>
        private readonly int _normalGroupTypeValue = 0;
        /// <summary>
        /// Written to a trigger row's enable parameter (passive Index 1), paired with _enableValue
        /// below; it shares the number 0 with the normal type but goes to a different parameter.
        /// </summary>
        private readonly int _disableValue = 0;
        private readonly int _notificationGroupTypeValue = 1;//邻区频组
        private readonly int _associationGroupTypeValue = 2;//成员频组
        private readonly int _backgroundGroupTypeValue = 4;//背景频组
        /// <summary>
        /// Written into the index parameter (passive Index 0) of a trigger row of type 1, which is
        /// then made read-only; the same value is used during initialisation and on a new
        /// selection.
        /// </summary>
        private readonly int _couHighTypeValue = 5;
        /// <summary>
        /// -1 means no group: it is the key of the None entry in every drop-down and the value a
        /// selection falls back to.
        /// </summary>
        private readonly int _noneValue = -1;
        private readonly int _enableValue = 1;

        /// <summary>
        /// Fixed parameter ids. StaticGroupPbID holds a trigger row's group index and is used
        /// everywhere to find the trigger row for an index. FolderGroupPbID and ScanGroupPbID hold
        /// the group index in rows of the passive Index 3 and Index 4 tables. UpdateGroupTypeParam
        /// compares its paramId with FolderGroupPbID to pick the type parameter to write.
        /// </summary>
        private int StaticGroupPbID = 4567;
        private int FolderGroupPbID = 234;
        private int ScanGroupPbID = 908;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4026;
        }
        /// <summary>
        /// Entry point for every editing event; it returns null in every case, and all results are
        /// written straight into the block data. Nothing happens if relation is null or either
        /// collection is null or empty. Each branch looks up its reference entry with
        /// FirstOrDefault(...).BlockId or .ParamId. The relation must therefore contain the
        /// initiative and passive entries with the Index values used here, or a
        /// NullReferenceException is raised.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            //初始化时
            if (args == null)
            {
                //增加TEG列表可以“none”
                InitDRANONOGroupList(relation, template);
                // A null args marks initialisation. InitDRANONOGroupList has just locked the type
                // 1 trigger rows and given the drop-down template its None entry. This refresh
                // then sets the full option list on each existing sub-table.
                UpdateGroupListType(relation, template);
                return null;
            }

            if (args is CommonBase.BaseDefine.ValueChangedArgs)
            {
                var paramId = (args as CommonBase.BaseDefine.ValueChangedArgs).CurrentParamBase.Id;
                // Only a change of the group-index parameter (initiative Index 3) moves the type 1
                // mark; edits to any other parameter are ignored entirely, without a refresh.
                if (paramId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId))
                {
                    //索引参数改变
                    NTGListGroupIndexParamValueChange(relation, template, args);
                    UpdateGroupListType(relation, template);
                }
            }
            else if (args is CommonBase.BaseDefine.RowChangedArgs)
            {

                var blockId = (args as CommonBase.BaseDefine.RowChangedArgs).CurrentRow.BlockID;
                // Selecting a row in the trigger table (initiative Index 2 block) changes no
                // types; the refresh only rebuilds the options so they show the latest types and
                // group names.
                if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId))
                {
                    //选择行改变，单击选择行

                    UpdateGroupListType(relation, template);
                }
            }
            else if (args is CommonBase.BaseDefine.AddRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.AddRowArgs;
                //添加一行
                {
                    var blockId = eargs.CurrentTable.BlockID;
                    // The block the row was added to picks the handler. The initiative Index 0
                    // block marks the group as type 2, and the initiative Index 1 block marks it
                    // as type 4. The passive Index 3 or 4 blocks copy the group's current type
                    // into the new row. Rows added to any other block only trigger the refresh.
                    if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
                    {
                        AddATGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).BlockId))
                    {
                        AddBGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId)
                        || blockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId))
                    {
                        AddFolderGroupList(relation, template, args);
                    }
                }

                // Runs for every added row, matched or not. It is also the step that copies type 4
                // from AddBGList into the folder and scan tables, since AddBGList writes only the
                // trigger table.
                UpdateGroupListType(relation, template);
            }
            else if (args is CommonBase.BaseDefine.BatchAddRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.BatchAddRowArgs;
                //添加多行
                {
                    var blockId = eargs.CurrentTable.BlockID;
                    // Same routing as a single added row; each handler takes the batch rows itself
                    // from the end of CurrentTable.
                    if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
                    {
                        AddATGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).BlockId))
                    {
                        AddBGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId)
                        || blockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId))
                    {
                        AddFolderGroupList(relation, template, args);
                    }
                }


                UpdateGroupListType(relation, template);
            }
            else if (args is CommonBase.BaseDefine.DeleteRowArgs)
            {
                var dargs = args as CommonBase.BaseDefine.DeleteRowArgs;
                //删除一行
                {
                    var blockId = dargs.CurrentTable.BlockID;
                    // Deleting from the initiative Index 0 or Index 1 block sets the referenced
                    // groups back to type 0. Deleting trigger rows (Index 2 block) removes
                    // references to their group indices from the initiative Index 0 sub-tables.
                    // Deletes from other blocks only refresh.
                    if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
                    {
                        DeleteATGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).BlockId))
                    {
                        DeleteBGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId))
                    {
                        DeleteGroupList(relation, template, args);
                    }

                }

                // After any delete the refresh offers again the groups that went back to type 0
                // and no longer lists groups whose trigger rows were removed.
                UpdateGroupListType(relation, template);
            }
            else if (args is CommonBase.BaseDefine.BatchDeleteRowArgs)
            {
                var dargs = args as CommonBase.BaseDefine.BatchDeleteRowArgs;
                //删除多行
                {
                    var blockId = dargs.CurrentTable.BlockID;
                    // Same routing as a single deleted row, with DeletedRows read by the handlers
                    // in place of DeletedRow.
                    if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
                    {
                        DeleteATGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).BlockId))
                    {
                        DeleteBGList(relation, template, args);
                    }
                    else if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId))
                    {
                        DeleteGroupList(relation, template, args);
                    }

                }

                UpdateGroupListType(relation, template);

            }
            else if (args is CommonBase.BaseDefine.AddTableArgs)
            {
                // Adding a sub-table changes no types; the refresh gives every sub-table, the new
                // one included, its group-index options.
                UpdateGroupListType(relation, template);
            }
            else if (args is CommonBase.BaseDefine.DeleteTableArgs)
            {
                var blockId = (args as CommonBase.BaseDefine.DeleteTableArgs).CurrentTable2dParam.BlockID;
                // Only deleting sub-tables of the initiative Index 0 block releases groups; the
                // refresh runs whichever block the deletion came from.
                if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
                {
                    DeleteATGTable(relation, template, args);
                }
                UpdateGroupListType(relation, template);
            }
            else if (args is CommonBase.BaseDefine.BatchDeleteTableArgs)
            {
                var blockId = (args as CommonBase.BaseDefine.BatchDeleteTableArgs).CurrentTable2dParam.BlockID;
                if (blockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
                {
                    DeleteATGTable(relation, template, args);
                }
                UpdateGroupListType(relation, template);
            }

            return null;
        }

        /// <summary>
        /// 增加TEG列表可以“none”
        /// 总表中类型为邻区频组的行，索引参数设为固定值并置灰
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void InitDRANONOGroupList(ComplexLink relation, TemplateBase template)
        {
            if (relation == null || template == null)
            {
                return;
            }


            //总表中类型为邻区频组的行，设置索引参数并置灰
            var staticBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            // Every trigger row that is already type 1 gets index parameter 5 and is made
            // read-only. This is the same state NTGListGroupIndexParamValueChange gives a newly
            // selected group, so rows loaded with type 1 behave like ones selected in this
            // session.
            foreach (var row in staticBlockData.RowParams)
            {
                var typeParam = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);
                // The type is compared as text, so only exactly "1" matches. The braces that
                // follow are a plain block after the continue, not the body of the if, and run
                // only for matching rows.
                if (!typeParam.Value.Equals(_notificationGroupTypeValue.ToString())) continue;
                {
                    var groupIndexParam = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                    groupIndexParam.SetRamValue(_couHighTypeValue.ToString());
                    groupIndexParam.Enable = false;
                }
            }
            //增加TEG列表可以“none”
            var table2D = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template).Table2D;
            // The None option (-1) is set as the whole range and as the value of the parameter in
            // the table's AttachDataTemplate, not in the attached data of existing sub-tables. The
            // existing sub-tables get their lists from UpdateGroupListType. If the template has no
            // parameter with the initiative Index 3 id, nothing is set.
            var dictionary = new Dictionary<string, string> { { _noneValue.ToString(), LanguagePackage.FindKey("None") } };
            var param3 = table2D.AttachDataTemplate.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId);
            if (param3 != null)
            {
                param3.SetRange(dictionary, true);
                param3.SetRamValue(_noneValue.ToString());
            }
        }

        /// <summary>
        /// 当第一个索引参数改变时，判断是否改变了频组（eTEG邻区频组或TMO繁忙指示频组）类型
        /// 保存到对应频组表中
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        private void NTGListGroupIndexParamValueChange(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }
            if (!(args is CommonBase.BaseDefine.ValueChangedArgs))
            {
                return;
            }

            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            //TEG邻区频表
            var ntgList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template).Table2D.TableParams;
            //TMO繁忙指示频组
            var dranonoList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId, template).Table2D.TableParams;

            // ChangedValue is read as the value before the edit and CurrentParamBase.Value as the
            // value after it. Both must parse as integers or nothing changes, and selecting the
            // same index again does nothing.
            var eargs = args as CommonBase.BaseDefine.ValueChangedArgs;
            var groupIndexParam = eargs.CurrentParamBase;

            var lastIndex = _noneValue;
            if (!int.TryParse(eargs.ChangedValue, out lastIndex))
            {
                return;
            }
            var currentIndex = _noneValue;
            if (!int.TryParse(groupIndexParam.Value, out currentIndex))
            {
                return;
            }
            if (lastIndex == currentIndex)
            {
                return;
            }
            // The old group is released only when it was a real index with a trigger row. Its type
            // goes back to 0 in the trigger, folder and scan tables, its index parameter becomes
            // editable and its enable parameter is set to 0. For example, changing the selection
            // from 3 to 7 releases trigger row 3 here and marks row 7 in the block below.
            if (lastIndex >= 0 && lastIndex != _noneValue && raiseRul.RowParams.Any(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(lastIndex.ToString())))
            {
                //改变前，若是有效的频组索引，则置成普通频组
                var lastRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(lastIndex.ToString()));
                // The outer check already requires the old index to have a trigger row.
                if (lastRow == null)
                {
                    return;//出现这种情况，屏蔽
                }

                lastRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId).SetRamValue(_normalGroupTypeValue.ToString());

                UpdateGroupTypeParam(ntgList, lastIndex, relation, _normalGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(dranonoList, lastIndex, relation, _normalGroupTypeValue, ScanGroupPbID);

                lastRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).ParamId).Enable = true;

                lastRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId).SetRamValue(_disableValue.ToString());
            }

            // A new value of -1 (None) skips this block, so the old group is only released. A new
            // index without a trigger row returns here after the old group has already been
            // released.
            if (currentIndex >= 0 && currentIndex != _noneValue)
            {
                //改变后，若是有效的频组索引，则置成邻区频组
                var currentRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(currentIndex.ToString()));
                if (currentRow == null)
                {
                    return;//出现这种情况，屏蔽
                }
                currentRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId).SetRamValue(_notificationGroupTypeValue.ToString());

                UpdateGroupTypeParam(ntgList, currentIndex, relation, _notificationGroupTypeValue, FolderGroupPbID);
                UpdateGroupTypeParam(dranonoList, currentIndex, relation, _notificationGroupTypeValue, ScanGroupPbID);

                var param = currentRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                // The newly selected group's index parameter is fixed at 5 and locked, and its
                // enable parameter is set to 1. DeleteATGTable reverses all of this when the
                // sub-table holding the selection is deleted.
                param.SetRamValue(_couHighTypeValue.ToString());
                param.Enable = false;

                currentRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId).SetRamValue(_enableValue.ToString());
            }
        }

        /// <summary>
        /// Writes typeValue into the type parameter of every row, in every sub-table of
        /// folderListTable, whose paramId parameter equals lastIndex; lastIndex is just the index
        /// to match. A null collection is ignored, and a sub-table with no matching row is left
        /// unchanged.
        /// </summary>
        private void UpdateGroupTypeParam(ObservableCollection<TableParam> folderListTable, int lastIndex, ComplexLink relation, int typeValue, int paramId)
        {
            if (folderListTable == null)
            {
                return;
            }
            int typeParamIndex;
            // Rows of the folder table (FolderGroupPbID) keep their type in the passive Index 3
            // parameter. Any other paramId is treated as the scan table and writes the passive
            // Index 4 parameter.
            if (paramId == FolderGroupPbID)
            {
                typeParamIndex = 3;
            }
            else
            {
                typeParamIndex = 4;
            }

            foreach (var folderRow in folderListTable)
            {
                // Every row in each sub-table whose group index equals the value is updated. The
                // match is textual, so "05" does not match 5.
                foreach (var tegRow in folderRow.RowParams.Where(x => x.GetParamByParamId(paramId).Value.Equals(lastIndex.ToString())))
                {
                    tegRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == typeParamIndex).ParamId).SetRamValue(typeValue.ToString());
                }
            }
        }

        /// <summary>
        /// 新增TEG链接规则
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        private void AddATGList(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }

            if (!(args is CommonBase.BaseDefine.AddRowArgs) && !(args is CommonBase.BaseDefine.BatchAddRowArgs))
            {
                return;
            }
            // AddRowArgs and BatchAddRowArgs expose the table separately, so the block id is read
            // from whichever was passed. Rows added to a block other than initiative Index 0 are
            // ignored.
            var currentBlockId = args is CommonBase.BaseDefine.AddRowArgs
                ? (args as CommonBase.BaseDefine.AddRowArgs).CurrentTable.BlockID
                : (args as CommonBase.BaseDefine.BatchAddRowArgs).CurrentTable.BlockID;
            if (!currentBlockId.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId))
            {
                return;
            }
            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            //筛选表
            var ntgList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template).Table2D.TableParams;
            //繁忙指示频组
            var dranonoList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId, template).Table2D.TableParams;

            var newRows = new List<RowItemParam>();
            if (args is CommonBase.BaseDefine.AddRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.AddRowArgs;
                newRows.Add(eargs.CurrentRow);
            }
            else
            {
                var eargs = args as CommonBase.BaseDefine.BatchAddRowArgs;
                // Batch rows are taken from the end of CurrentTable, newest first, on the basis
                // that added rows are appended. With 10 rows and AddCount 3, rows 9, 8 and 7 are
                // read. The bound check stops at the table size if AddCount is larger.
                for (var i = 0; i < eargs.AddCount; i++)
                {
                    if (i < eargs.CurrentTable.RowParams.Count)
                    {
                        newRows.Add(eargs.CurrentTable.RowParams[eargs.CurrentTable.RowParams.Count - 1 - i]);
                    }
                }
            }

            foreach (var row in newRows)
            {
                // The row's eid (initiative Index 0 parameter) names the trigger row to mark.
                // Values that are not integers or are negative, and eids without a trigger row,
                // are skipped.
                var eidParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);//eid
                var index = _noneValue;
                if (!int.TryParse(eidParam.Value, out index))
                {
                    continue;
                }
                if (index >= 0) //文档索引时自增的，不存在为负数情况
                {
                    var attachedDataRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (attachedDataRow != null)
                    {
                        var typeParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                        // Type 2 is written to the trigger row and copied at once into every
                        // folder and scan row bound to the same index.
                        typeParam.SetRamValue(_associationGroupTypeValue.ToString());

                        //TEG邻区频表
                        UpdateGroupTypeParam(ntgList, index, relation, _associationGroupTypeValue, FolderGroupPbID);
                        //TMO繁忙指示频组
                        UpdateGroupTypeParam(dranonoList, index, relation, _associationGroupTypeValue, ScanGroupPbID);
                    }
                }
            }


        }

        /// <summary>
        /// BG_Frields_List_Rule
        /// 被关联表BG_List中，index值为frqGrpIndex的关联频组[频组类型frqGrpType]选项设置为背景频组。
        /// 在相关链接只有1对N个频组设置update，在绑定关系链接就不需要。
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        private void AddBGList(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }
            if (!(args is CommonBase.BaseDefine.AddRowArgs) && !(args is CommonBase.BaseDefine.BatchAddRowArgs))
            {
                return;
            }

            // The source block is not checked here, unlike in AddATGList;
            // AppliedPassivityParamRule only calls this for the initiative Index 1 block.
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            var newRows = new List<RowItemParam>();
            if (args is CommonBase.BaseDefine.AddRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.AddRowArgs;
                newRows.Add(eargs.CurrentRow);
            }
            else
            {
                var eargs = args as CommonBase.BaseDefine.BatchAddRowArgs;
                // Same newest-first selection of batch rows as in AddATGList, reading at most as
                // many rows as the table holds.
                for (var i = 0; i < eargs.AddCount; i++)
                {
                    if (i < eargs.CurrentTable.RowParams.Count)
                    {
                        newRows.Add(eargs.CurrentTable.RowParams[eargs.CurrentTable.RowParams.Count - 1 - i]);
                    }
                }
            }

            // Every parsed eid of the added rows is recorded, negative ones included, so the
            // cleanup below removes all of them from the initiative Index 0 sub-tables.
            var fgits = new List<int>();//记录新增的顺数
            foreach (var row in newRows)
            {
                var eidParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId);//eid
                var index = _noneValue;
                if (!int.TryParse(eidParam.Value, out index))
                {
                    continue;
                }

                fgits.Add(index);//index一定是正整数，包括背景频组所对应的eid

                if (index >= 0) //文档索引是自增的，不存在为负数情况
                {
                    var attachedDataRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (attachedDataRow != null)
                    {
                        var typeParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                        // Only the trigger row gets type 4 here. The refresh that
                        // AppliedPassivityParamRule runs next copies it into the folder and scan
                        // tables, since that refresh copies every non-zero type.
                        typeParam.SetRamValue(_backgroundGroupTypeValue.ToString());
                    }
                }
            }

            //若索引为背景频组的eid，设为none，并删除TEG列表中对应的行
            var bgList = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template).Table2D.TableParams;
            // A group that became a background group may no longer be selected or listed in the
            // initiative Index 0 sub-tables. A sub-table whose selection is one of the added eids,
            // or is negative, is set back to -1.
            foreach (var row in bgList)
            {
                var eidParam = row.AttachedData.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId);
                var index = _noneValue;
                // The result of TryParse is ignored; on failure it leaves 0 in index, so an
                // unparsable selection is treated as group 0.
                int.TryParse(eidParam.Value, out index);
                if (index < 0 || fgits.Contains(index))
                {
                    eidParam.SetRamValue(_noneValue.ToString());
                }
                // Rows whose eid is negative, or is among the added eids, are removed; an
                // unparsable eid counts as 0. i is stepped back after each RemoveAt so the row
                // that moved into position i is not skipped. For example, eids [3, 5, 3] with
                // added eid 3 leave only the row with 5.
                for (var i = 0; i < row.RowParams.Count; i++)
                {
                    var rowEID = row.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);

                    index = _noneValue;
                    int.TryParse(rowEID.Value, out index);

                    if (index < 0 || fgits.Contains(index))
                    {
                        row.RowParams.RemoveAt(i);
                        i--;
                    }
                }

            }
        }

        /// <summary>
        /// 删除TEG链接信息
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        /// <param name="isClear"></param>
        /// <param name="table"></param>
        public void DeleteATGList(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args,bool isClear=false,TableParam table=null)
        {
            // Public so it can also be called with isClear and a table; args must still be
            // non-null in that case or nothing happens.
            if (relation == null || template == null || args == null)
            {
                return;
            }
            // With isClear, any args type is accepted and the rows to release come from table
            // instead of from the event.
            if (!(args is CommonBase.BaseDefine.DeleteRowArgs) && !(args is CommonBase.BaseDefine.BatchDeleteRowArgs) && !isClear)
            {
                return;
            }

            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            //TEG邻区频表
            var ntgList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template).Table2D.TableParams;
            //TMO繁忙指示频组
            var dranonoList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId, template).Table2D.TableParams;

            var deletedRows = new List<RowItemParam>();
            // A DeleteRowArgs or BatchDeleteRowArgs takes precedence over isClear. The rows of
            // table are used only for other args types, and a null table releases nothing.
            if (args is CommonBase.BaseDefine.DeleteRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.DeleteRowArgs;
                deletedRows.Add(eargs.DeletedRow);
            }
            else if (args is CommonBase.BaseDefine.BatchDeleteRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.BatchDeleteRowArgs;
                deletedRows.AddRange(eargs.DeletedRows);
            }else if(isClear)
            {//clear all row
                deletedRows.Clear();
                if (table != null)
                {
                    deletedRows.AddRange(table.RowParams);
                }
            }

            // Each deleted row's eid (initiative Index 0) names a group that goes back to type 0
            // in the trigger, folder and scan tables. Eids that are not integers, are negative or
            // have no trigger row are skipped.
            foreach (var row in deletedRows)
            {
                //直接删除，不会出现找不到关联行，以及关联关系发生错误
                var eidParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);//eid
                var index = _noneValue;
                if (!int.TryParse(eidParam.Value, out index))
                {
                    continue;
                }
                if (index >= 0) //文档索引是自增的，不存在为负数情况
                {
                    var attachedDataRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (attachedDataRow != null)
                    {
                        var typeParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                        typeParam.SetRamValue(_normalGroupTypeValue.ToString());

                        //TEG邻区频表
                        UpdateGroupTypeParam(ntgList, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                        //TMO繁忙指示频组
                        UpdateGroupTypeParam(dranonoList, index, relation, _normalGroupTypeValue, ScanGroupPbID);
                    }
                }
            }
        }
        /// <summary>
        /// 由于可以多选同时删除，采用批量取消的方法
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        private void DeleteBGList(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }
            if (!(args is CommonBase.BaseDefine.DeleteRowArgs) && !(args is CommonBase.BaseDefine.BatchDeleteRowArgs))
            {
                return;
            }
            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;

            // The type check above leaves BatchDeleteRowArgs as the only other possibility, so the
            // else branch casts to it directly.
            var deletedRows = new List<RowItemParam>();
            if (args is CommonBase.BaseDefine.DeleteRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.DeleteRowArgs;
                deletedRows.Add(eargs.DeletedRow);
            }
            else 
            {
                var eargs = args as CommonBase.BaseDefine.BatchDeleteRowArgs;
                deletedRows.AddRange(eargs.DeletedRows);
            }

            foreach (var row in deletedRows)
            {
                // The eid of a deleted background row is read from the initiative Index 1
                // parameter. Unlike in DeleteATGList, the folder and scan blocks are looked up
                // again for each released row.
                var eidParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId);//eid
                var index = _noneValue;
                if (!int.TryParse(eidParam.Value, out index))
                {
                    continue;
                }

                if (index >= 0) //文档索引是自增的，不存在为负数情况
                {
                    var attachedDataRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (attachedDataRow != null)
                    {
                        var typeParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                        // The trigger table is reset here, and the folder and scan tables with it,
                        // because the refresh pass does not copy type 0.
                        typeParam.SetRamValue(_normalGroupTypeValue.ToString());
                        UpdateGroupTypeParam(BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template).Table2D.TableParams, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                        UpdateGroupTypeParam(BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId, template).Table2D.TableParams, index, relation, _normalGroupTypeValue, ScanGroupPbID);
                    }
                }


            }
        }
        /// <summary>
        /// 1.如果“TEG邻区频组”选中的组被删除，则“TEG邻区频组”选项设置为<None>；
        /// 2.从TEG列表中删除引用被删除组的行；
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        private void DeleteGroupList(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }
            if (!(args is CommonBase.BaseDefine.DeleteRowArgs) && !(args is CommonBase.BaseDefine.BatchDeleteRowArgs))
            {
                return;
            }
            //触发条件表
            #region where old index
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;

            #endregion

            //被删除组的索引参数
            var DRANONOStaticGroupPbID = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            // Collects the group indices of the deleted trigger rows from the initiative Index 4
            // parameter. A single row without that parameter, or with a non-integer value, adds
            // nothing. The batch path uses int.Parse, so every batch-deleted row must hold an
            // integer index.
            var deletedIndexs = new List<int>();
            if (args is CommonBase.BaseDefine.DeleteRowArgs)
            {
                var param = (args as CommonBase.BaseDefine.DeleteRowArgs).DeletedRow.GetParamByParamId(DRANONOStaticGroupPbID);
                int index = 0;
                if (param != null && int.TryParse(param.Value, out index))
                {
                    deletedIndexs.Add(index);
                }
            }
            else
            {
                (args as CommonBase.BaseDefine.BatchDeleteRowArgs).DeletedRows.ToList().ForEach(x =>
                {
                    deletedIndexs.Add(int.Parse(x.GetParamByParamId(DRANONOStaticGroupPbID).Value));
                });
            }

            // The initiative Index 0 sub-tables are scanned to drop references to the deleted
            // groups. This lookup passes a third argument of false to FindBlockData, unlike the
            // other lookups in this class.
            var staticData=BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template,
                false);           
            foreach (var folderRow in staticData.Table2D.TableParams)
            {
                //绑定的t26TEG邻区频组选中的组
                var tegRowTeamIndex = folderRow.AttachedData.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId);
                int index = _noneValue;
                // The TryParse result is ignored, so an unparsable selection is read as 0 and
                // reset only if group 0 was deleted. A negative selection, or a selection of a
                // deleted group, is set to -1.
                int.TryParse(tegRowTeamIndex.Value, out index);
                if (index < 0 || deletedIndexs.Contains(index))
                {
                    tegRowTeamIndex.SetRamValue(_noneValue.ToString());
                }      		

                //delete if static eid = null from table
                for (var i = 0; i < folderRow.RowParams.Count; i++)
                {
                    // Rows bound to a deleted group, or with a negative eid, are removed, with i
                    // stepped back after each removal so no row is skipped. The refresh afterwards
                    // also stops listing the deleted groups, since their trigger rows are gone.
                    var tegRowTeamTeam = folderRow.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);

                    index = _noneValue;
                    int.TryParse(tegRowTeamTeam.Value, out index);

                    if (index < 0 || deletedIndexs.Contains(index))
                    {
                        folderRow.RowParams.RemoveAt(i);
                        i--;
                    }
                    
                }

            }
        }

        /// <summary>
        /// Releases every group referenced by a deleted sub-table of the initiative Index 0 block,
        /// both the group selected in its drop-down and the group named by each of its rows.
        /// </summary>
        private void DeleteATGTable(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }
            if (!(args is CommonBase.BaseDefine.DeleteTableArgs) && !(args is CommonBase.BaseDefine.BatchDeleteTableArgs))
            {
                return;
            }
            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            //TEG邻区频表
            var ntgList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template).Table2D.TableParams;
            //TMO繁忙指示频组
            var dranonoList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId, template).Table2D.TableParams;

            var deletedTableParams = new List<TableParam>();
            if (args is CommonBase.BaseDefine.DeleteTableArgs)
            {
                var eargs = args as CommonBase.BaseDefine.DeleteTableArgs;
                deletedTableParams.Add(eargs.DeletedTable);
            }
            else if (args is CommonBase.BaseDefine.BatchDeleteTableArgs)
            {
                var eargs = args as CommonBase.BaseDefine.BatchDeleteTableArgs;
                deletedTableParams.AddRange(eargs.DeletedTables);
            }

            foreach (var table in deletedTableParams)
            {
                //直接删除，不会出现找不到关联行，以及关联关系发生错误
                var eidParam = table.AttachedData.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId);//绑定的t26TEG邻区频组的组
                var index = _noneValue;
                // A real selection (an integer that is not negative) is undone as
                // NTGListGroupIndexParamValueChange undoes one. The group goes back to type 0 in
                // all three tables, its enable parameter is set to 0 and its index parameter
                // becomes editable again.
                if (int.TryParse(eidParam.Value, out index) && index >= 0 && index != _noneValue)
                {
                    var attachedDataRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                    if (attachedDataRow == null)
                    {
                        // continue moves on to the next deleted sub-table, so when the selected
                        // index has no trigger row, the rows of this sub-table are not released
                        // either.
                        continue;
                    }

                    var typeParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                    typeParam.SetRamValue(_normalGroupTypeValue.ToString());

                    //TEG邻区频表
                    UpdateGroupTypeParam(ntgList, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                    //TMO繁忙指示频组
                    UpdateGroupTypeParam(dranonoList, index, relation, _normalGroupTypeValue, ScanGroupPbID);

                    var enableParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId);//Enable
                    enableParam.SetRamValue(_disableValue.ToString());

                    var indexParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                    indexParam.Enable = true;
                }

                    // Reached when the selection was -1 or unparsable, or after the selected group
                    // was released. Each row's eid that has a trigger row is set back to type 0
                    // and copied to the folder and scan tables.
                    foreach (var rowTable in table.RowParams)
                    {
                        var eidRowParam = rowTable.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);//eid
                        index = _noneValue;
                        if (!int.TryParse(eidRowParam.Value, out index) || index < 0)
                        {
                            continue;
                        }

                        var attachedRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                        if (attachedRow != null)
                        {
                            var typeParam = attachedRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                            typeParam.SetRamValue(_normalGroupTypeValue.ToString());

                            //TEG邻区频表
                            UpdateGroupTypeParam(ntgList, index, relation, _normalGroupTypeValue, FolderGroupPbID);
                            //TMO繁忙指示频组
                            UpdateGroupTypeParam(dranonoList, index, relation, _normalGroupTypeValue, ScanGroupPbID);
                        }
                    }

            }
        }
        /// <summary>
        /// TEG邻区频组更新
        /// -删除：
        ///     1、绑定TEG邻区频组后，选中；绑定TMO繁忙指示频组才可能选中；
        ///     2、可能由于单频组对应多个Folder组关系导致更新的频组其他行关系也会发生改变；
        ///     3、从“TEG邻区频组”下拉选项删除对应TEG邻区频组选项，设为“<none>”。
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateGroupListType(ComplexLink relation, TemplateBase template)
        {
            if (relation == null || template == null)
            {
                return;
            }
            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;
            //TEG邻区频表
            var staticData = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template)
                .Table2D;

            // The type 0 trigger groups, keyed by index, form the base of every sub-table's
            // options. Each sub-table gets its own copy so its current selection can be added
            // without showing up in the others.
            var folderIndexs = GetNoUsedGroupListDic(relation, template);
            foreach (var tableRow in staticData.TableParams)
            {
                var newList = new Dictionary<int, string>();
                foreach (var folderInde in folderIndexs)
                {
                    newList.Add(folderInde.Key, folderInde.Value);
                }

                var tegRowTeamIndex = tableRow.AttachedData.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId);//绑定的t26TEG邻区频组的组
                // Any value other than "-1" goes through uint.Parse, which throws on a negative or
                // non-numeric value. A value above int.MaxValue wraps to a negative int in the
                // default unchecked context and is then treated as -1.
                var index = tegRowTeamIndex.Value == _noneValue.ToString() ? _noneValue : (int)uint.Parse(tegRowTeamIndex.Value);
                if (index < 0 || index == _noneValue) index = _noneValue;

                //for remove index not in table
                else
                {
                    #region find name

                    // The selected group is usually type 1 and so absent from the type 0 list. It
                    // is added under its own index with the trigger row's name (UiValue of the
                    // initiative Index 2 parameter) so the current choice stays in the list. A
                    // selection without a trigger row skips to the next sub-table and leaves its
                    // options and value as they were.
                    var raiseRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));

                    if (raiseRow == null)
                    {
                        continue;
                    }
                    var raiseRowGroupName = raiseRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).ParamId);                        
                    if (newList.ContainsKey(index))
                    {
                        newList[index] = raiseRowGroupName.UiValue;
                    }
                    else
                    {
                        newList.Add(index, raiseRowGroupName.UiValue);
                    }
                    #endregion
                    
                }

                #region reset combo item
                // Options are sorted by index and None (-1) is put first. For example, trigger
                // rows 0 "A" type 0, 1 "B" type 1 and 2 "C" type 0 give a sub-table selecting 1
                // the options None, A, B, C. A sub-table selecting -1 gets None, A, C.
                newList = (from p in (from p in newList orderby p.Key select p)
                           select p).ToDictionary(p => p.Key, p => p.Value);

                var names = new Dictionary<string, string>();
                // Dictionary.Add throws on a duplicate key, so no type 0 trigger row may have -1
                // as its index.
                names.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

                foreach (var tt in newList)
                {
                    names.Add(tt.Key.ToString(), tt.Value);
                }

                // SetRange replaces the list, then the value is set again. If the selection is
                // missing from the new list, the first key, which is always -1, is set instead.
                tegRowTeamIndex.SetRange(names, true);
                if (!names.ContainsKey(index.ToString()))
                {
                    tegRowTeamIndex.SetRamValue(names.Keys.FirstOrDefault());
                }
                else
                {
                    tegRowTeamIndex.SetRamValue(index.ToString());
                }  

                #endregion

            }

            //检查TMO繁忙指示频组的关联索引是否存在，不存在会出现越界问题

            var ntgList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template).Table2D.TableParams;
            var dranonoList = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).BlockId, template).Table2D.TableParams;
            // Every trigger row with a non-negative integer index and a non-zero type pushes its
            // type into the folder and scan rows bound to that index. This is how types 2 and 4,
            // set on the trigger table alone, reach those tables. Type 0 rows and rows with an
            // unparsable type are skipped, so releasing a group must write type 0 to those tables
            // itself.
            foreach (var row in raiseRul.RowParams)
            {
                var eidParam = row.GetParamByParamId(StaticGroupPbID);
                var index = 0;
                if (!int.TryParse(eidParam.Value, out index))
                {
                    continue;
                }
                if (index < 0)
                {
                    continue;
                }

                var typeParam = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型 
                var typeValue = 0;
                if (!int.TryParse(typeParam.Value, out typeValue) || typeValue == 0)
                {
                    continue;
                }

                //TEG邻区频表
                UpdateGroupTypeParam(ntgList, index, relation, typeValue, FolderGroupPbID);
                //TMO繁忙指示频组
                UpdateGroupTypeParam(dranonoList, index, relation, typeValue, ScanGroupPbID);
            }

        }

        /// <summary>
        /// Builds a map from index to display name for every trigger row whose type is 0, the
        /// groups not yet in use, and skips rows whose type is not an integer. The key comes from
        /// the initiative Index 4 parameter through int.Parse, so a type 0 row with a non-integer
        /// index throws, and two type 0 rows with the same index make Add throw. The name is the
        /// UiValue of the initiative Index 2 parameter.
        /// </summary>
        private Dictionary<int, string> GetNoUsedGroupListDic(ComplexLink relation, TemplateBase template)
        {
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;

            var folderIndexs = new Dictionary<int, string>();
            for (var i = 0; i < raiseRul.RowParams.Count; i++)
            {
                var rowGroupType = raiseRul.RowParams[i].GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//group type
                var type = _noneValue;
                if (int.TryParse(rowGroupType.Value, out type))
                {
                    //对于没有被使用的，则可以用于选项更新或赋值
                    if (_normalGroupTypeValue.Equals(type))
                    {
                        var folderIndex = raiseRul.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).ParamId);
                        var paramIdIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
                        int rowIndex = int.Parse(raiseRul.RowParams[i].GetParamByParamId(paramIdIndex).Value);
                        folderIndexs.Add(rowIndex, folderIndex.UiValue);
                    }
                }
            }
            return folderIndexs;
        }

        /// <summary>
        /// 添加folder组独立处理
        /// 更新绑定操作
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="args"></param>
        private void AddFolderGroupList(ComplexLink relation, TemplateBase template, CommonBase.BaseDefine.BaseSourceArgs args)
        {
            if (relation == null || template == null || args == null)
            {
                return;
            }
            if (!(args is CommonBase.BaseDefine.AddRowArgs) && !(args is CommonBase.BaseDefine.BatchAddRowArgs))
            {
                return;
            }
            //触发条件表
            var raiseRul = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 2).BlockId, template).Table;

            var newRows = new List<RowItemParam>();
            // paramId is the parameter holding the new row's group index, and targetParamIndex is
            // the passive entry whose parameter receives the type; both are chosen from the block
            // the rows were added to.
            int paramId = 0, targetParamIndex = 0;

            if (args is CommonBase.BaseDefine.AddRowArgs)
            {
                var eargs = args as CommonBase.BaseDefine.AddRowArgs;
                newRows.Add(eargs.CurrentRow);

                var blockId = eargs.CurrentTable.BlockID;
                // AppliedPassivityParamRule only calls this for the passive Index 3 or 4 block, so
                // any block other than Index 3 is handled as the scan table.
                if (blockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId))
                {
                    paramId = FolderGroupPbID;
                    targetParamIndex = 3;
                }
                else
                {
                    paramId = ScanGroupPbID;
                    targetParamIndex = 4;
                }
            }
            else
            {
                var eargs = args as CommonBase.BaseDefine.BatchAddRowArgs;
                for (var i = 0; i < eargs.AddCount; i++)
                {
                    if (i < eargs.CurrentTable.RowParams.Count)
                    {
                        // Same newest-first selection of batch rows as the other add handlers,
                        // reading at most as many rows as the table holds.
                        newRows.Add(eargs.CurrentTable.RowParams[eargs.CurrentTable.RowParams.Count - 1 - i]);
                    }
                }

                var blockId = eargs.CurrentTable.BlockID;
                if (blockId.Equals(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId))
                {
                    paramId = FolderGroupPbID;
                    targetParamIndex = 3;
                }
                else
                {
                    paramId = ScanGroupPbID;
                    targetParamIndex = 4;
                }
            }

            foreach (var row in newRows)
            {
                var index = _noneValue;

                var indexParam = row.GetParamByParamId(paramId);//绑定的TEG邻区频组的组
                if (!int.TryParse(indexParam.Value, out index))
                {
                    continue;
                }
                if (index < 0) //文档索引时自增的，新添加为0，不存在为负数
                {
                    continue;
                }

                // The trigger row's type text is copied unchanged into the new row, 0 included, so
                // a new folder or scan row starts with the type its group already has. For
                // example, a new row bound to index 2 whose trigger row has type "1" gets type
                // "1". Rows with a non-integer or negative index, or without a matching trigger
                // row, keep their type.
                var attachedDataRow = raiseRul.RowParams.FirstOrDefault(x => x.GetParamByParamId(StaticGroupPbID).Value.Equals(index.ToString()));
                if (attachedDataRow == null)
                {
                    continue;
                }

                var typeParam = attachedDataRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 2).ParamId);//类型
                row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == targetParamIndex).ParamId).SetRamValue(typeParam.Value);
            }
        }
    }
}
