/*
 * Propagates an edit of a contact-group row to the blocks that still refer to its old value. On a
 * row-change event, the rule reads the parameter to follow from the link configuration and looks
 * up as many as five passive blocks, by index, in the template. In each block it rewrites the
 * cells that still hold the row's previous value so they hold the new value. Enumerate and Table
 * blocks go through UpdateTableBlock, which rewrites only the first matching row. Table2D blocks
 * go through UpdateTable2DBlock, which rewrites every matching row, including the data template,
 * and can filter rows by a type column. The block data is changed directly, and the passive
 * parameter collection is returned as received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using static DBService.Common.EnumsDefine;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>
    /// 如果修改的是值为1的联系组则修改呼叫恢复和代接群
    /// </summary>
    public class GroupContactChangedRule : ComlpexRuleBase
    {
        #region 字段

        /// <summary>
        /// Compared with the Id of the changed parameter in the current row. When they are equal,
        /// cells are matched and rewritten by trimmed UI value instead of by stored value.
        /// </summary>
        private const int MPTGroupID = 2974;//单呼叫

        #endregion


        #region  ComlpexRuleBase 的方法

            /// <summary>
            /// Fixed link type number that this rule reports to the base class.
            /// </summary>
            public override int  GetLinkType()
            {
            return 3023;
            }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Global;
        }

        /// <summary>
        /// Configuration is read by Index. Initiative 0 is the parameter whose old and new values
        /// are propagated, and initiative 1 is only passed to IsChangedRow. Passive blocks 0 and 2
        /// to 5 are the targets. Block 1 is never updated itself; it only supplies the type column
        /// that filters block 0's rows.
        /// </summary>
        protected override ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null and changes nothing when any argument, template included, is missing or
            // when the event is not a RowChangedArgs.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null ||
                !(args is RowChangedArgs))
            {
                return null;
            }

            var srcNameIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var srcIdIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var pbChannelRetrieve = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var pbSingle = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            var pbDispatch = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            var pbGrab = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            var pbCustomer = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            var pbInPark = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);

            if (srcNameIp == null || srcIdIp == null)
            {
                return null;
            }

            // SourceRow is the row before the edit and CurrentRow the row after it. The helpers
            // read the same parameter id from both.
            var preRow = (args as RowChangedArgs).SourceRow;
            var currentRow = (args as RowChangedArgs).CurrentRow;

            if (preRow == null || currentRow == null)
            {
                return null;
            }

            //依赖关系参数要么没有变化，要么不存在
            if (!IsChangedRow(preRow, currentRow, srcNameIp.ParamId, srcIdIp.ParamId))
            {
                return null;
            }



            // Block 0 is a two-dimensional table, and pbSingle is passed as its type filter. Only
            // rows whose type cell trims to "1" are rewritten, or every row if block 1 is not
            // configured.
            if (pbChannelRetrieve != null)
            {
                var block = BlockDataFactory.Instance.FindBlockData(pbChannelRetrieve.BlockId, template, false);
                UpdateTable2DBlock(block, pbChannelRetrieve, preRow, currentRow, srcNameIp, pbSingle);
            }

            // The dispatch, grab and in-park blocks are one-dimensional tables and share the same
            // first-match rewrite.
            if (pbDispatch != null)
            {
                var block = BlockDataFactory.Instance.FindBlockData(pbDispatch.BlockId, template, false);
                UpdateTableBlock(block, pbDispatch, preRow, currentRow, srcNameIp);
            }

            if (pbGrab != null)
            {
                var block = BlockDataFactory.Instance.FindBlockData(pbGrab.BlockId, template, false);
                UpdateTableBlock(block, pbGrab, preRow, currentRow, srcNameIp);
            }

            // The customer block is two-dimensional but gets no type filter, so every row that
            // matches is rewritten.
            if (pbCustomer != null)
            {
                var block = BlockDataFactory.Instance.FindBlockData(pbCustomer.BlockId, template, false);
                UpdateTable2DBlock(block, pbCustomer, preRow, currentRow, srcNameIp);
            }

            if (pbInPark != null)
            {
                var block = BlockDataFactory.Instance.FindBlockData(pbInPark.BlockId, template, false);
                UpdateTableBlock(block, pbInPark, preRow, currentRow, srcNameIp);
            }
            // Returned as received; the effect of the rule is the block edits made above.
            return passivityParamBases;

        }

        #endregion

        #region 内部方法

        /// <summary>
        /// Returns true for any input, so the check in AppliedPassivityParamRule never stops the
        /// update.
        /// </summary>
        private bool IsChangedRow(RowItemParam preRow, RowItemParam currentRow, int paramId, int aliasId)
        {
            return true;
        }
        /// <summary>
        /// 更新一维表格,这些表格依赖着txt20,只依赖着txt20.
        /// </summary>
        private void UpdateTableBlock(BlockData block, PassivityBlock passivityBlock, RowItemParam preRow,
                                      RowItemParam currentRow, InitiativeParam initiativeParam)
        {
            if (block == null || passivityBlock == null || preRow == null || currentRow == null || initiativeParam == null)
            {
                return;
            }

            // Only Enumerate and Table blocks carry the one-dimensional Table.RowParams that this
            // method walks; any other type is left untouched.
            if (block.BlockType != BlockType.Enumerate && block.BlockType != BlockType.Table)
            {
                return;
            }

            if (block.Table == null || block.Table.RowParams == null || !block.Table.RowParams.Any())
            {
                return;
            }

            // The same parameter id is read from the before and after rows. The old value is what
            // is searched for in the block's target column, and the new value is what replaces it.
            var preParam = preRow.GetParamByParamId(initiativeParam.ParamId);

            var currentParam = currentRow.GetParamByParamId(initiativeParam.ParamId);
            foreach (var rowItemParam in block.Table.RowParams)
            {
                if (rowItemParam == null)
                {
                    continue;
                }
                var compareParamId = rowItemParam.GetParamByParamId(passivityBlock.ParamId);
                if (compareParamId == null)
                {
                    continue;
                }

                // There are two matching modes. If the changed parameter's Id is MPTGroupID, the
                // comparison and the update use the trimmed UI value; otherwise they use the
                // trimmed stored value. Either way the method returns after the first row it
                // rewrites. For example, with old value "7" and new value "9", only the first cell
                // reading "7" becomes "9", and later cells reading "7" stay as they are.
                if (currentParam.Id == MPTGroupID && compareParamId.UiValue.Trim().Equals(preParam.UiValue.Trim()))
                {
                    compareParamId.SetUIValue(currentParam.UiValue, false);

                    return;
                }

                if (compareParamId.Value.Trim().Equals(preParam.Value.Trim()))
                {
                    compareParamId.SetRamValue(currentParam.Value, false);

                    return;
                }

               
            }
        }

        /// <summary>
        /// 更新二维表格,这些表格依赖着RowNum,只依赖着RowNum
        /// </summary>
        private void UpdateTable2DBlock(BlockData block, PassivityBlock passivityIdBlock, RowItemParam preRow,
                                      RowItemParam currentRow, InitiativeParam initiativeParam, PassivityBlock passivityTypeBlock = null)
        {
            if (block == null || passivityIdBlock == null || preRow == null || currentRow == null ||
                initiativeParam == null)
            {
                return;
            }

            if (block.BlockType != BlockType.Table2D)
            {
                return;
            }

            if (block.Table2D == null || block.Table2D.TableParams == null || !block.Table2D.TableParams.Any())
            {
                return;
            }

            var preParam = preRow.GetParamByParamId(initiativeParam.ParamId);

            var currentParam = currentRow.GetParamByParamId(initiativeParam.ParamId);
            // The rows of all sub-tables are flattened and the DataTemplate row is appended, so
            // the template row is checked and rewritten along with the table rows.
            var rowList = block.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
            rowList.Add(block.Table2D.DataTemplate);
            // Unlike the loop in UpdateTableBlock, a return inside this lambda ends only the
            // current row. Every matching row is rewritten.
            rowList.ForEach(rowItemParam =>
                {
                    if (rowItemParam == null)
                    {
                        return;
                    }
                    var compareParamId = rowItemParam.GetParamByParamId(passivityIdBlock.ParamId);
                    if (compareParamId == null)
                    {
                        return;
                    }

                    ParamBase compareParamType = null;
                    if (passivityTypeBlock != null)
                    {
                        compareParamType = rowItemParam.GetParamByParamId(passivityTypeBlock.ParamId);
                    }
                    // Type filtering applies only when a type block was passed and the row has
                    // that column. A row whose type cell, trimmed, is not "1" is skipped, while a
                    // row without the column is still processed.
                    if (compareParamType != null)
                    {
                        if (compareParamType.Value.Trim() != "1")
                        {
                            return;
                        }
                    }

                    if (currentParam.Id == MPTGroupID && compareParamId.UiValue.Trim().Equals(preParam.UiValue.Trim()))
                    {
                        compareParamId.SetUIValue(currentParam.UiValue, false);
                        // Each rewritten cell is also switched to the ComboBox UI type, in both
                        // matching modes.
                        compareParamId.SetUiType(ParamUiType.ComboBox);
                        return;
                    }

                    if (compareParamId.Value.Trim().Equals(preParam.Value.Trim()))
                    {
                        compareParamId.SetRamValue(currentParam.Value, false);
                        compareParamId.SetUiType(ParamUiType.ComboBox);

                    }
                    return;
                });


        }
        #endregion
    }
}
