/*
 * Drives rule 4019 from the DGNA group list block, the initiative side, to the block of pre-group
 * pages, the passive side. When args is null, InitDGNA locks both blocks and seeds each pre-group
 * page's default-group dropdown. After a group-name change, a delete or a move, each pre-group
 * page's range is rebuilt through DgnaFloderHelper. Deletes also reset any pre-default value that
 * pointed at a removed row, and, when the rows left the group block, the selected folder's default
 * group if it pointed there. Adds and deletes then call UpdateDefaultGroupParamRange, which
 * rebuilds the range for the selected folder's page. Handled events return the passive blocks; all
 * others return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.LinkRule.Common;

using DotNet.Language;
using DotNet.Utility;

using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// Rule 4019 for the LORBENO product. It keeps the read-only DGNA group list, every pre-group
    /// page's default dropdown, and the selected folder's default group in step with adds, deletes,
    /// renames and moves.
    /// </summary>
    public class DRANONODgnaGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        public override int GetLinkType()
        {
            return 4019;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Both sides of the relation must be present and non-empty before any block is
            // touched.
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null || 
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
            {
                return null;
            }

            // A null args is the data-load pass, which only sets up the tables and ranges.
            if (args == null)
            {
                InitDGNA(relation,template);
            }
            else if (args is ValueChangedArgs)
            {
                // Only edits to the group-name parameter count. Other value changes in the group
                // list leave the pre-group ranges as they are.
                if (!((args as ValueChangedArgs).CurrentParamBase.Id.Equals(DgnaFloderHelper.DgnaGroupNameParamId)))
                {
                    return null;
                }

                // DGNA组变化时同步设置前组的默认选组范围
                TableParam currentTable = BlockDataFactory.Instance.FindBlockData(
                                             relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                             template,
                                             false).Table;

                // Every page of the passive block is refreshed, because a group change can affect
                // the dropdown of any page, not only the one being viewed. The passive relation
                // needs an entry with Index 0.
                BlockData preDefaultGroupBlock =  BlockDataFactory.Instance.FindBlockData(
                                                relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                                template,
                                                false);
                foreach(TableParam table in preDefaultGroupBlock.Table2D.TableParams)
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);
                }
                
            }
            else if (args is BatchDeleteRowArgs)
            {
                // Values are reset first, inside BatchDeleteDGNAGroup, and only then is the folder
                // default-group range rebuilt, so the range is built after the group list has lost
                // the deleted rows.
                BatchDeleteRowArgs deleteArgs = args as BatchDeleteRowArgs;
                BatchDeleteDGNAGroup(relation, template, deleteArgs);
                // 更新前默认组范围
                UpdateDefaultGroupParamRange(template);
            }
            else if (args is DeleteRowArgs)
            {
                DeleteRowArgs deleteArgs = args as DeleteRowArgs;
                DeleteDGNAGroup(relation, template, deleteArgs);
                // 更新前默认组范围
                UpdateDefaultGroupParamRange(template);
            }
            else if (args is TableMoveUpArgs)
            {
                // Moves change no stored value; the helper only rebuilds each pre-group page's
                // range.
                TableMoveUpArgs moveArgs = args as TableMoveUpArgs;
                MoveUpDGNAGroup(relation, template, moveArgs);
            }
            else if (args is TableMoveDownArgs)
            {
                TableMoveDownArgs moveArgs = args as TableMoveDownArgs;
                MoveDownDGNAGroup(relation, template, moveArgs);
            }
            else if(args is BatchAddRowArgs || args is AddRowArgs)
            {
                UpdateDefaultGroupParamRange(template);
            }
            else
            {
                // Any other event type is not handled, and null is returned instead of the passive
                // blocks.
                return null;
            }

            return passivityBlockDatas;
        }//AppliedPassivityBlockRule - end
        /// <summary>
        /// 前DGNA组的默认组下拉范围是和列表中组成员相关,当列表内组成员变化时,也应该相应对变化
        /// </summary>
        private void UpdateDefaultGroupParamRange(TemplateBase template)
        {
            // Each missing or invalid step returns quietly: no template, no folder-index
            // parameter, a non-numeric index, an index below StartFolderIndex, or no folder block.
            // In every such case no range is rebuilt.
            if (template == null)
            {
                return;
            }
            //根据选定的Flder索引找到该Flder模板对应的组参数范围
            ParamBase selectedFolderParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);
            if (selectedFolderParam == null)
            {
                return;
            }

            int floderIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(selectedFolderParam.Value, out floderIndex))
            {
                return;
            }

            if (floderIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return;
            }

            BlockData dgnaFolderBlockData = BlockDataFactory.Instance.FindBlockData(DgnaFloderHelper.DgnaFloderBlockId, template, false);
            if (dgnaFolderBlockData == null)
            {
                return;
            }

            // Same match as in the folder rule: a page with ParamId TMODGNAGroupID whose Value
            // parses to floderIndex. If none matches, null is handed to the helper.
            TableParam selectedFprderTable = dgnaFolderBlockData.Table2D.TableParams
                                                                .FirstOrDefault(table => table.ParamId == DgnaFloderHelper.TMODGNAGroupID &&
                                                                                         int.Parse(table.Value) == floderIndex);

            DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, selectedFprderTable);
        }
        /// <summary>
        /// 初始化DGNA GROUP 列表规则
        /// </summary>
        /// <param name="relation">前组配置文件</param>
        /// <param name="template">模板数据</param>
        private void InitDGNA(ComplexLink relation, TemplateBase template)
        {
            if (relation == null ||
                template == null)
            {
                return;
            }

            //DGNA组名列表 - 不可添加\移动\编辑
            TableParam dgnaTable = BlockDataFactory.Instance.FindBlockData(
                                        relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                        template,
                                        false).Table;

            dgnaTable.IsAllowEdit = false;
            dgnaTable.CanMove = false;
            dgnaTable.CanUpdateRow = false;
            dgnaTable.CanAdd = false;
            dgnaTable.CanBatchAdd = false;
            dgnaTable.CanCustomAdd = false;

            dgnaTable.DataTemplate.CanEdit = false;
            foreach (RowItemParam row in dgnaTable.RowParams)
            {
                row.CanEdit = false;
            }

            //选呼前组列表(附加数据部分均不可增/删/移动,默认选呼自由组),并且只读
            Table2dParam preDefaultGroupBlock = BlockDataFactory.Instance.FindBlockData(
                                        relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                        template,
                                        false).Table2D;

            // The pre-default parameter in the attached-data template becomes a combo box. Its
            // range holds one entry, "-1", shown with the language text for "None"; the pages'
            // ranges are then rebuilt further down.
            ParamBase preDefaultGropupparam = preDefaultGroupBlock.AttachDataTemplate
                .FirstOrDefault(p => p.Id == DgnaFloderHelper.PreDefaultGroupParamId);
            preDefaultGropupparam.SetUiType(ParamUiType.ComboBox);


            Dictionary<string,string> range = new Dictionary<string,string>();
            range.Add("-1", LanguagePackage.FindKey("None"));
            preDefaultGropupparam.SetRange(range, true);

            // Pre-group pages are read-only and cannot be moved, added or deleted.
            preDefaultGroupBlock.IsAllowEdit = false;
            preDefaultGroupBlock.CanMove = false;
            preDefaultGroupBlock.CanAddPage = false;
            preDefaultGroupBlock.CanDeletePage = false;

            foreach (TableParam tableParam in preDefaultGroupBlock.TableParams)
            {
                #region 预约组--设置默认组下拉范围,可选范围只限列表中已经存在的DGNA或者选择自由组
                // Only pages that actually carry the pre-default parameter get a range rebuild;
                // pages without it are skipped.
                if (tableParam.AttachedData.Exists(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId)))
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
                }
                #endregion
            }
        }
        #region UI联动操作 - 添加/删除/移动 规则
        /// <summary>
        /// 当DGNAGroup 变化时,Floder模板下的默认组应该留意
        /// </summary>
        /// <param name="relation">联动配置文件</param>
        /// <param name="template">模板数据</param>
        /// <param name="deleteArgs">删除参数</param>
        /// 0.当选中的DGNA文件夹对应的组成员列表发生删除时
        /// 1.如果选中的DGNA组与选中的folder组对应的默认组相同，那么删除后，将DGNA默认组设置为free组
        private void DeleteDGNAGroup(ComplexLink relation, TemplateBase template, DeleteRowArgs deleteArgs)
        {
            if (relation == null ||
                template == null ||
                deleteArgs == null)
            {
                return;
            }

            //前组变化后默认组范围更新
            foreach (TableParam tableParam in BlockDataFactory.Instance.FindBlockData(
                                       relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                        template,
                                        false).Table2D.TableParams)
            {
                // If a page lacks the parameter, or its Value does not parse, the bare catch takes
                // over (reading Value on null throws too), rebuilds that page's range and moves on
                // without resetting anything.
                ParamBase preDefaultGroupParam = tableParam.AttachedData
                                    .FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                int currentValue = -1;
                try
                {
                    currentValue = int.Parse(preDefaultGroupParam.Value);
                }
                catch
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
                    continue;
                }

                // Example: a page whose pre-default is 2 goes back to its DefaultValue when row 2
                // is deleted. A page set to 4 keeps 4, and in both cases the range is rebuilt.
                if (deleteArgs.DeletedIndex == currentValue) 
                {
                    preDefaultGroupParam.Value = preDefaultGroupParam.DefaultValue;
                }

                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
            }

            //后组--都属于选定的DGNA模板的Page页
            //当DGNA列表的组删除后,Floder默认组范围更新
            if (deleteArgs.CurrentTable.BlockID != DgnaFloderHelper.DgnaGroupBlockId)
            {
                return;
            }

            // The folder default group is reset only when a valid folder is selected, at
            // StartFolderIndex or above, and the default parameter parses.
            ParamBase folderIndexParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);
            if (folderIndexParam == null)
            {
                return;
            }

            int floderIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(folderIndexParam.Value, out floderIndex))
            {
                return;
            }

            if (floderIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return;
            }

            ParamBase defaultGroupParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.DefaultGroupParamId);
            if (defaultGroupParam == null)
            {
                return;
            }

            int defaultGroupIdValue = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(defaultGroupParam.Value, out defaultGroupIdValue))
            {
                return;
            }

            // A single delete clears the folder default to NoneIndexValue; the caller rebuilds its
            // range right after this method returns.
            if (deleteArgs.DeletedIndex == defaultGroupIdValue)
            {
                defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
            }
        }
        /// <summary>
        /// Batch form of DeleteDGNAGroup with the same flow, but it tests membership in
        /// DeletedIndexs. Unlike the single delete, it resets the folder default group to its
        /// DefaultValue.
        /// </summary>
        private void BatchDeleteDGNAGroup(ComplexLink relation, TemplateBase template, BatchDeleteRowArgs deleteArgs)
        {
            if (relation == null ||
                template == null ||
                deleteArgs == null)
            {
                return;
            }

            //前组变化后默认组范围更新
            foreach (TableParam tableParam in BlockDataFactory.Instance.FindBlockData(
                                       relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                        template,
                                        false).Table2D.TableParams)
            {
                ParamBase preDefaultGroupParam = tableParam.AttachedData
                                    .FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                int currentValue = -1;
                try
                {
                    currentValue = int.Parse(preDefaultGroupParam.Value);
                }
                catch
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
                    continue;
                }

                // Example: DeletedIndexs {0, 2} resets pages whose pre-default is 0 or 2 to their
                // DefaultValue, and leaves a page set to 1 as it is.
                if (deleteArgs.DeletedIndexs.Contains(currentValue))
                {
                    preDefaultGroupParam.Value = preDefaultGroupParam.DefaultValue;
                }

                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
            }

            //后组--都属于选定的DGNA模板的Page页
            //当DGNA列表的组删除后,Floder默认组范围更新
            if (deleteArgs.CurrentTable.BlockID != DgnaFloderHelper.DgnaGroupBlockId)
            {
                return;
            }

            ParamBase folderIndexParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);
            if (folderIndexParam == null)
            {
                return;
            }

            int floderIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(folderIndexParam.Value, out floderIndex))
            {
                return;
            }

            if (floderIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return;
            }

            ParamBase defaultGroupParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.DefaultGroupParamId);
            if (defaultGroupParam == null)
            {
                return;
            }

            int defaultGroupIdValue = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(defaultGroupParam.Value, out defaultGroupIdValue))
            {
                return;
            }

            // Membership test on the set of deleted rows. The fallback here is the parameter's
            // DefaultValue, while DeleteDGNAGroup uses NoneIndexValue.
            if (deleteArgs.DeletedIndexs.Contains(defaultGroupIdValue))
            {
                defaultGroupParam.Value = defaultGroupParam.DefaultValue;
            }
        }
        /// <summary>
        /// 当Dgna组中选中的组上移时,前组列表的默认组下拉范围也应该相应更新
        /// </summary>
        /// <param name="relation">联动配置文件</param>
        /// <param name="template">模板数据</param>
        /// <param name="moveArgs">上移参数</param>
        private void MoveUpDGNAGroup(ComplexLink relation, TemplateBase template, TableMoveUpArgs moveArgs)
        {
            if (relation == null ||
                template == null ||
                moveArgs == null)
            {
                return;
            }
            // Needs a passive relation entry with Index 0. Each pre-group page's stored value is
            // kept, and only its range is rebuilt.
            Table2dParam preDefaultGroupBlock = BlockDataFactory.Instance.FindBlockData(
                                       relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                        template,
                                        false).Table2D;

            int rowIndex = moveArgs.CurrentTable.GetIndex(moveArgs.CurrentRow);
            foreach (TableParam tableParam in preDefaultGroupBlock.TableParams)
            {
                ParamBase preDefaultGroupParam = tableParam.AttachedData
                                    .FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                int currentValue = -1;
                try
                {
                    currentValue = int.Parse(preDefaultGroupParam.Value);
                }
                catch
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
                    continue;
                }

                // Pages whose value parses reach this refresh; pages that fail took the same
                // refresh in the catch block.
                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
            }
        }
        /// <summary>
        /// 当Dgna组中选中的组下移时,前组列表的默认组下拉范围也应该相应更新
        /// </summary>
        /// <param name="relation">联动配置文件</param>
        /// <param name="template">模板数据</param>
        /// <param name="moveArgs">下移参数</param>
        private void MoveDownDGNAGroup(ComplexLink relation, TemplateBase template, TableMoveDownArgs moveArgs)
        {
            if (relation == null ||
                template == null ||
                moveArgs == null)
            {
                return;
            }

            // Mirror of MoveUpDGNAGroup for a downward move: no value changes, every pre-group
            // page's range is rebuilt.
            Table2dParam preDefaultGroupBlock = BlockDataFactory.Instance.FindBlockData(
                                       relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                        template,
                                        false).Table2D;

            int rowIndex = moveArgs.CurrentTable.GetIndex(moveArgs.CurrentRow);
            foreach (TableParam tableParam in preDefaultGroupBlock.TableParams)
            {
                ParamBase preDefaultGroupParam = tableParam.AttachedData
                                    .FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                int currentValue = -1;
                try
                {
                    currentValue = int.Parse(preDefaultGroupParam.Value);
                }
                catch
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
                    continue;
                }

                // Same range rebuild as the catch block, reached when the page's value parses.
                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, tableParam);
            }
        }
        #endregion
    }
}
