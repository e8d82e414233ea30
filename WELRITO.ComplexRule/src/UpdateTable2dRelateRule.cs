/*
 * Renumbers a linked one-dimensional table whose rows point at the sub-tables of a two-dimensional
 * table by index, after a sub-table is moved, deleted or batch-deleted. AppliedPassivityParamRule
 * branches on the runtime type of the event args. Each branch finds the passive block through
 * BlockDataFactory and edits the pointer column named by the relation's first passive block. It
 * then raises an UpdateVirtualArgs link through ComplexLinkService so rules on that table run
 * again. No parameters are ever collected, so callers get null when an input is missing and an
 * empty list otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using DBService.Common;



namespace WELRITO.ComplexRule
{
    public class UpdateTable2dRelateRule : ComlpexRuleBase
    {
         public override int GetLinkType()
        {
            return 2029;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Code;
        }



        /// <summary>
        /// Args of any type other than the three handled ones fall through and leave the table
        /// untouched.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null || args == null)
            {
                return null;
            }
            List<ParamBase> result = new List<ParamBase>();
            // The initiative parameter at Index 0 is only tested for presence; without it nothing
            // is changed.
            InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x=>x.Index == 0);
            List<PassivityBlock> passivityBlocks = relation.PassivityBlockCollection;
            if (initiativeParam == null )
            {
                return result;
            }

            if (args is Table2DMoveArgs)
            {
                // Only the first passive block is used; any further entries in the collection are
                // ignored.
                PassivityBlock passivityBlock = passivityBlocks.FirstOrDefault();
                //处理关联块,需判断是否为动态块
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId,
                    template, false);
                // The move branch acts only on one-dimensional blocks; for any other block type
                // both the renumbering and the update notification are skipped.
                if (blockData != null && blockData.BlockType == EnumsDefine.BlockType.OneDimen)
                {
                    // Visits the pointer parameter in every row, matched by the passive block's
                    // ParamId.
                    foreach (ParamBase pairItem in blockData.Table.RowParams.SelectMany(x => x.GetParamList()).Where(x => x.Id == passivityBlock.ParamId))
                    {
                        Table2DMoveArgs blockArgs = args as Table2DMoveArgs;
                        // The moved table's new position is its index in the two-dimensional
                        // parameter's TableParams list.
                        int currTableIndex = blockArgs.CurrentTable2dParam.TableParams.IndexOf(blockArgs.CurrentTable);
                        // A value that is not an integer falls back to the parameter's Min, which
                        // int.Parse must be able to read as an integer.
                        int pairItemValue = GetInt(pairItem.Value, int.Parse(pairItem.Min.ToString()));
                        int tempValue = pairItemValue;
                        // A row that pointed at the moved table follows it to its new index.
                        if (blockArgs.PreviousPos.Equals(tempValue))
                        {
                            pairItem.SetRamValue(currTableIndex.ToString(), false);
                        }
                        else
                        {
                            // Moving a table from 4 to 1 shifts the tables at 1 to 3 up by one: a
                            // row pointing at 2 has PreviousPos 4 > 2 and new index 1 <= 2, so it
                            // becomes 3, while a row pointing at 5 is outside the range and stays.
                            if (blockArgs.PreviousPos > tempValue && currTableIndex <= tempValue)
                            {
                                pairItem.SetRamValue((++pairItemValue).ToString(), false);
                            }
                            else if (blockArgs.PreviousPos < tempValue && currTableIndex >= tempValue)
                            {
                                pairItem.SetRamValue((--pairItemValue).ToString(), false);
                            }
                        }
                    }
                    // The notification is raised once, after every row has been renumbered.
                    UpdateVirtualArgs updateVirtualArgs = new UpdateVirtualArgs(blockData.Table);
                    ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);
                }

            }
            else if (args is DeleteTableArgs)
            {
                DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;

                PassivityBlock passivityBlock = passivityBlocks.FirstOrDefault();
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId,
                    template, false);
                if (blockData == null || blockData.Table == null)
                {
                    return result;
                }
                // Both delete branches stop without notifying when the row template has no pointer
                // column.
                ParamBase lookItemParam = blockData.Table.DataTemplate.GetParamByParamId(passivityBlock.ParamId);
                if (lookItemParam == null)
                {
                    return result;
                }
                //删除对应的对战对阵组的行
                blockData.Table.RowParams.Where(x => x.GetParamByParamId(passivityBlock.ParamId).Value == deleteTableArgs.DeletedIndex.ToString()).ToList().ForEach(removeItem => blockData.Table.RowParams.Remove(removeItem));
                //修改索引
                blockData.Table.RowParams.Select(x => x.GetParamByParamId(passivityBlock.ParamId)).ToList().ForEach(x =>
                {
                    // Deleting index 2 leaves rows pointing at 0 and 1 as they are and turns a
                    // pointer of 3 into 2, closing the gap.
                    int pairItemValue = Convert.ToInt32(x.Value);
                    if (pairItemValue > deleteTableArgs.DeletedIndex)
                    {
                        x.Value = (pairItemValue - 1).ToString();
                    }

                });
                //保证最小行数
                if (blockData.Table.RowParams.Count() < blockData.Table.MinRowCount)
                {
                    // Called with the minimum count only when the deletions left fewer rows than
                    // MinRowCount.
                    blockData.Table.AddDefaultRows(blockData.Table.MinRowCount);
                }
                UpdateVirtualArgs updateVirtualArgs = new UpdateVirtualArgs(blockData.Table);
                ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);
            }
            else if (args is BatchDeleteTableArgs)
            {
                // The batch branch is the same as the single delete, except that each surviving
                // pointer drops by the number of deleted indices below it.
                BatchDeleteTableArgs deleteTableArgs = args as BatchDeleteTableArgs;

                PassivityBlock passivityBlock = passivityBlocks.FirstOrDefault();
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivityBlock.BlockId,
                    template, false);
                if (blockData == null || blockData.Table == null)
                {
                    return result;
                }
                ParamBase lookItemParam = blockData.Table.DataTemplate.GetParamByParamId(passivityBlock.ParamId);
                if (lookItemParam == null)
                {
                    return result;
                }
                //删除对应的行 
                blockData.Table.RowParams.Where(x => deleteTableArgs.DeletedIndexs.Contains(int.Parse(x.GetParamByParamId(passivityBlock.ParamId).Value)))
                    .ToList().ForEach(removeItem => blockData.Table.RowParams.Remove(removeItem));
                //修改索引
                blockData.Table.RowParams.Select(x => x.GetParamByParamId(passivityBlock.ParamId)).ToList().ForEach(x =>
                {
                    int index = Convert.ToInt32(x.Value);
                    // With deleted indices {1, 3}, a pointer of 4 has two deleted indices below it
                    // and becomes 2, a pointer of 2 becomes 1, and a pointer of 0 is unchanged.
                    int counts = deleteTableArgs.DeletedIndexs.Count(p => p < index);
                    // Rows with no deleted index below them are not written at all.
                    if(counts > 0){
                         x.Value = (index - counts).ToString();
                    }
                   

                });
                //保证最小行数
                if (blockData.Table.RowParams.Count() < blockData.Table.MinRowCount)
                {
                    blockData.Table.AddDefaultRows(blockData.Table.MinRowCount);
                }
                UpdateVirtualArgs updateVirtualArgs = new UpdateVirtualArgs(blockData.Table);
                ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);

            }

            return result;
        }



        /// <summary>
        /// Adds nothing to the base block rule.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            return base.AppliedPassivityBlockRule(initiativeParamBases, passivityBlockDatas, relation, args, template);
        }

        /// <summary>
        /// Returns defaultValue when value is null or not an integer, for example "7" gives 7 and
        /// "x" gives the default.
        /// </summary>
        private int GetInt(String value, int defaultValue)
        {
            int result = defaultValue;
            bool success = false;
            try
            {
                success = int.TryParse(value, out result);
            }
            catch
            {
            }
            if (!success)
            {
                return defaultValue;
            }
            return result;
        }



    }
}
