/*
 * Mirrors a row move in the XPT channel table into every sub-table of a target block's 2D table by
 * swapping the index values of two matching rows. AppliedPassivityBlockRule resolves the source
 * block and the ids the swap needs from the relation, then passes them to Applide2DRule. It always
 * returns null, so all changes happen in place. Applide2DRule turns a TableMoveUp or TableMoveDown
 * event into a row position. In each sub-table it then looks only at rows whose type param value
 * is "0", offsetting positions by the Min of the first row's index param.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class XPTChannelMoveRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2054;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // The source block is the block of the initiative entry with Index 0; if it is not
            // found, nothing is changed.
            BlockData ini0 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
            if (ini0 == null)
            {
                return null;
            }
            int initId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The passive param with Index 2 supplies the id of the type param, which becomes
            // AimTableTypeId below.
            int aimClIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index==2).ParamId;
            // The target block and its index param id both come from the passive block entry with
            // Index 0.
            BlockData aimData = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 0).BlockId);
            int id = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            Applide2DRule(ini0,initId,aimData,id,aimClIndex,args);

            return null;
        }

        private void Applide2DRule(BlockData XPTChannelBlock,int XPTChannelAliasId,BlockData AimBlock,int AimTableIndexId,int AimTableTypeId,BaseSourceArgs args)
        {
            if (XPTChannelBlock == null ||
                XPTChannelBlock.Table == null ||
                XPTChannelBlock.Table.RowParams == null)
            {
                return;
            }
            if (AimBlock == null ||
                AimBlock.Table2D == null ||
                AimBlock.Table2D.TableParams == null)
            {
                return;
            }
            if (args == null)
            {
                return;
            }

            // -1 means "no move". Any source other than the two move events leaves it there and
            // returns below.
            int currentRowIndex = -1;

            switch (args.Source)
            {
                case UpdateSource.TableMoveUp:

                    TableMoveUpArgs moveUpArgs = args as TableMoveUpArgs;
                    if (moveUpArgs == null || moveUpArgs.CurrentTable == null)
                    {
                        return;
                    }
                    // For a move up, the current row's index plus one is used. A row now at index
                    // 2 gives 3, so the rows numbered Min+3 and Min+2 swap.
                    currentRowIndex = moveUpArgs.CurrentTable.GetIndex(moveUpArgs.CurrentRow) + 1;
                    break;

                case UpdateSource.TableMoveDown:

                    TableMoveDownArgs moveDowmArgs = args as TableMoveDownArgs;
                    if (moveDowmArgs == null || moveDowmArgs.CurrentTable == null)
                    {
                        return;
                    }
                    // For a move down, the index minus one is used, so a row at index 0 gives -1
                    // and nothing happens.
                    currentRowIndex = moveDowmArgs.CurrentTable.GetIndex(moveDowmArgs.CurrentRow) - 1;
                    break;
            }

            if (currentRowIndex < 0)
            {
                return;
            }


            var xptRowParams = XPTChannelBlock.Table.RowParams;


            foreach (TableParam item in AimBlock.Table2D.TableParams)
            {
                if (item != null &&
                    item.RowParams != null &&
                    item.RowParams.Any())
                {
                    // Index values are stored offset by the Min of the index param, taken from the
                    // first non-null row. With Min 1 and currentRowIndex 3, the row sought has
                    // index value "4".
                    int minValue = Convert.ToInt32(item.RowParams.FirstOrDefault(x => x != null).GetParamByParamId(AimTableIndexId).Min);
                    // Only rows whose type param is "0" can be matched; rows of other types keep
                    // their index values.
                    RowItemParam currentRow = item.RowParams.Where(x => x.GetParamByParamId(AimTableTypeId).Value == "0").FirstOrDefault(x => x.GetParamByParamId(AimTableIndexId).Value == (currentRowIndex + minValue).ToString());

                    switch (args.Source)
                    {
                        case UpdateSource.TableMoveUp:
                            // This return leaves the whole method, so no later sub-table is
                            // processed either.
                            if (currentRowIndex <= 0)
                            {
                                return;
                            }
                            // Both rows are found before either is written, so the second write
                            // never lands on the row just renumbered.
                            RowItemParam frontRow = item.RowParams.Where(x => x.GetParamByParamId(AimTableTypeId).Value == "0").FirstOrDefault(x => x.GetParamByParamId(AimTableIndexId).Value == (currentRowIndex + minValue - 1).ToString());

                            // With Min 1 and currentRowIndex 3, the row "4" becomes "3" and the
                            // row "3" becomes "4".
                            if (currentRow != null)
                            {
                                currentRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + minValue - 1).ToString();
                            }
                            if (frontRow != null)
                            {
                                frontRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + minValue).ToString();
                            }
                            break;

                        case UpdateSource.TableMoveDown:
                            // The bound is the source channel table's row count, not the
                            // sub-table's. Hitting it returns from the method for all sub-tables.
                            if (currentRowIndex >= XPTChannelBlock.Table.RowParams.Count)//move down
                            {
                                return;
                            }
                            RowItemParam behindRow = item.RowParams.Where(x => x.GetParamByParamId(AimTableTypeId).Value == "0").FirstOrDefault(x => x.GetParamByParamId(AimTableIndexId).Value == (currentRowIndex + minValue + 1).ToString());

                            // With Min 1 and currentRowIndex 2, the row "3" becomes "4" and the
                            // row "4" becomes "3".
                            if (currentRow != null)
                            {
                                currentRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + minValue + 1).ToString();
                            }
                            if (behindRow != null)
                            {
                                behindRow.GetParamByParamId(AimTableIndexId).Value = (currentRowIndex + minValue).ToString();
                            }
                            break;
                    }
                }
            }
        }
    }
}
