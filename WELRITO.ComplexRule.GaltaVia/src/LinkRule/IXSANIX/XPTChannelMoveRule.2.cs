/*
 * Keeps a two-dimensional target table in step when a row of the channel table is moved up or
 * down. The block-rule entry point resolves the channel block, the target block and two cell ids
 * from the relation, then passes them to Applide2DRule. That method derives the moved row's
 * position from the move arguments. In every sub-table it then swaps the index values of the two
 * type-"0" rows at that position and at its neighbour. Changes are written into the row parameters
 * in place, and the entry point returns null in every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 行上下移动规则
    /// </summary>
    public class XPTChannelMoveRule : ComlpexRuleBase
    {
        #region 规则属性

        public override int GetLinkType()
        {
            return 2054;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        #endregion

        #region 规则方法体

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null)
            {
                   return null;
            }

            if (!initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                   return null;
            }

            // The channel block is looked up through BlockDataFactory by the block id of
            // initiative entry 0, so it need not be in passivityBlockDatas; the target block, by
            // contrast, must be among passivityBlockDatas, matched by the block id of passivity
            // block entry 0.
            var initiativeBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            if (initiativeBlock == null)
            {
                return null;
            }

            int XPTChannelAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            // Passivity param entry 2 supplies the type cell id used to filter rows, while
            // passivity block entry 0 supplies the index cell id.
            int AimTableTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            var Aimblock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 0).BlockId);
            int AimTableIndexId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            Applide2DRule(initiativeBlock, XPTChannelAliasId, Aimblock, AimTableIndexId, AimTableTypeId, args);

            // Null is returned even after a swap, so the effect reaches callers only through the
            // modified rows.
            return null;
        }

        private void Applide2DRule(BlockData XPTChannelBlock, int XPTChannelAliasId, BlockData AimBlock, int AimTableIndexId, int AimTableTypeId, BaseSourceArgs args)
        {
            if (XPTChannelBlock == null || XPTChannelBlock.Table == null || XPTChannelBlock.Table.RowParams == null)
            {
                return;
            }

            if (AimBlock == null || AimBlock.Table2D == null || AimBlock.Table2D.TableParams == null)
            {
                return;
            }

            if (args == null)
            {
                return;
            }

            // -1 marks no usable position; any source other than the two move cases keeps it, so
            // the check below ends the method.
            int currentRowIndex = -1;
            switch (args.Source)
            {
                case UpdateSource.MoveTableRowUp:
                    {
                        var rowUpArgs = args as TableMoveUpArgs;
                        if (rowUpArgs == null || rowUpArgs.CurrentTable == null)
                        {
                            return;
                        }
                        else
                        {
                            currentRowIndex = rowUpArgs.CurrentTable.GetIndex(rowUpArgs.CurrentRow) + 1;
                        }
                        break;
                    }
                case UpdateSource.MoveTableRowDown:
                    {
                        var rowUpArgs = args as TableMoveDownArgs;
                        if (rowUpArgs == null || rowUpArgs.CurrentTable == null)
                        {
                            return;
                        }
                        else
                        {
                            currentRowIndex = rowUpArgs.CurrentTable.GetIndex(rowUpArgs.CurrentRow) - 1;
                        }
                        break;
                    }
            }
            
            // A move down reported at index 0 yields -1 and stops here.
            if (currentRowIndex < 0)
            {
                return;
            }

            foreach (var tableParam in AimBlock.Table2D.TableParams)
            {
                if (tableParam == null || tableParam.RowParams == null || !tableParam.RowParams.Any())
                {
                    continue;
                }
                
                // Each sub-table's index values start from the Min of its index cell, read from
                // its first non-null row; the target row's stored index is that base plus the
                // position, so Min 1 and position 3 give "4".
                var row = tableParam.RowParams.FirstOrDefault(x => x != null);
                int currentTableIndex = Convert.ToInt32(row.GetParamByParamId(AimTableIndexId).Min);

                // Only rows whose type cell is "0" take part, and index values are matched as
                // exact decimal strings.
                var xptRow = tableParam.RowParams.Where(x => x.GetParamByParamId(AimTableTypeId).Value == "0").FirstOrDefault(x => x.GetParamByParamId(AimTableIndexId).Value == (currentRowIndex + currentTableIndex).ToString());

                switch (args.Source)
                {
                    case UpdateSource.MoveTableRowUp:
                        // This return, like the one for a move down, leaves the whole method
                        // rather than only this sub-table; because the test uses only values fixed
                        // before the loop, it fires on the first sub-table that reaches it or not
                        // at all.
                        if (currentRowIndex <= 0)
                        {
                            return;
                        }
                        // Both rows are found before either is rewritten, so the swap cannot match
                        // a row twice: with base 1 and position 3, the row at "4" becomes "3" and
                        // the row at "3" becomes "4". If one row is missing, the other half still
                        // runs alone.
                        var aimUpRow = tableParam.RowParams.Where(x => x.GetParamByParamId(AimTableTypeId).Value == "0").FirstOrDefault(x => x.GetParamByParamId(AimTableIndexId).Value == (currentRowIndex + currentTableIndex - 1).ToString());
                        if (xptRow != null)
                        {
                            xptRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + currentTableIndex - 1).ToString();
                        }
                        if (aimUpRow != null)
                        {
                            aimUpRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + currentTableIndex).ToString();
                        }
                        break;
                    case UpdateSource.MoveTableRowDown:
                        // A position at or past the channel table's row count stops the method;
                        // otherwise the rows at base+position and base+position+1 trade index
                        // values, as in the move-up case.
                        if (currentRowIndex >= XPTChannelBlock.Table.RowParams.Count)
                        {
                            return;
                        }
                        var aimDownRow = tableParam.RowParams.Where(x => x.GetParamByParamId(AimTableTypeId).Value == "0").FirstOrDefault(x => x.GetParamByParamId(AimTableIndexId).Value == (currentRowIndex + currentTableIndex + 1).ToString());
                        if (xptRow != null)
                        {
                            xptRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + currentTableIndex + 1).ToString();
                        }
                        if (aimDownRow != null)
                        {
                            aimDownRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + currentTableIndex).ToString();
                        }
                        break;
                }

            }
        }

        #endregion
    }
}
