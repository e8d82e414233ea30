/*
 * Stops a single or batch row delete on a favourite folder table when no row left in that table
 * refers to a non-empty entry. In that case it raises an error message and puts the deleted rows
 * back. ExistsNoNoneGroupOrNoNoneChannel checks the remaining rows of CurrentTable. For type "0"
 * rows it compares the board and channel numbers against a map that GetSubgroupNoneGroupIndexs
 * builds from the sub-table and row positions whose board value marks them empty. That map is
 * built at most once per check, and only when a type "0" row is met. The rule always returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

using CommonBase.BaseDefine;

using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 不允许删除所有非空收藏夹组
    /// </summary>
    class IXSANIXFavouriteFolderNoneGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2_MSC_BSC;
        }

        public override int GetLinkType()
        {
            return 2086;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty parameter collections leave the delete alone.
            if ((null == initiativeParamBases) || (null == passivityParamBases) || (null == relation) || 
                                        (!initiativeParamBases.Any()) || (!passivityParamBases.Any()))
            {
                return null;
            }

            // Any update other than a single or batch row delete passes through unchecked.
            if ((null == args) || ((UpdateSource.DeleteRow != args.Source) && (UpdateSource.BatchDeleteRow != args.Source)))
            {
                return null;
            }

            TableParam favouriteFolderTable = null;
            if (UpdateSource.DeleteRow == args.Source)
            {
                favouriteFolderTable = (args as DeleteRowArgs).CurrentTable;
            }
            else if (UpdateSource.BatchDeleteRow == args.Source)
            {
                favouriteFolderTable = (args as BatchDeleteRowArgs).CurrentTable;
            }

            // 若满足条件，则此操作进行
            if (ExistsNoNoneGroupOrNoNoneChannel(relation, favouriteFolderTable, template))
            {
                // A true result means at least one remaining row is non-empty, so the delete
                // stands.
                return null;
            }

            // 不符合条件，进行弹窗提示
            MessageEventArgs e = new MessageEventArgs(LanguagePackage.FindKey("KeepAtLeastOneNoNoneGroupOrNoNoneChannel"), MessageTypeEnum.Error);
            // The error text is looked up by language key and raised through OnMessageHandler
            // before the rows are put back.
            OnMessageHandler(e);

            RestoreDeletedRows(args);

            return null;
        }

        /// <summary>
        /// Returns true as soon as one row counts as non-empty, and false only when every row is
        /// empty, so a table left with no rows also returns false and the delete is undone. The
        /// type id comes from initiative Index 1, and the board and channel ids come from passivity
        /// Index 1 and 2.
        /// </summary>
        private bool ExistsNoNoneGroupOrNoNoneChannel(ComplexLink relation, TableParam favouriteFolderTable, TemplateBase template)
        {
            int favouriteFolderTypeParamId = relation.InitiativeParamCollection.Find(e => (e.Index == 1)).ParamId;
            int favouriteFolderBoardNoParamId = relation.PassivityParamCollection.Find(e => (e.Index == 1)).ParamId;
            int favouriteFolderChannelNoParamId = relation.PassivityParamCollection.Find(e => (e.Index == 2)).ParamId;

            // 子收藏夹组ID列表表
            Dictionary<int, SortedSet<int>> subfavouriteFolderGroupIds = null;
            foreach (var row in favouriteFolderTable.RowParams)
            {
                ParamBase tempTypeParam = row.GetParamByParamId(favouriteFolderTypeParamId);
                if ("0" == tempTypeParam.Value)
                {
                    if (null == subfavouriteFolderGroupIds)
                    {
                        // Built lazily, so tables without type "0" rows never scan the group
                        // block.
                        subfavouriteFolderGroupIds = GetSubgroupNoneGroupIndexs(relation, template);
                    }

                    // With no empty slots recorded, any type "0" row counts as non-empty.
                    if (!subfavouriteFolderGroupIds.Any())
                    {
                        return true;
                    }

                    ParamBase tempBoardNoParam = row.GetParamByParamId(favouriteFolderBoardNoParamId);
                    ParamBase tempChannelNoParam = row.GetParamByParamId(favouriteFolderChannelNoParamId);
                    int tempBoardNoValue = 0;
                    int tempChannelNoValue =0;
                    if (!int.TryParse(tempBoardNoParam.Value, out tempBoardNoValue) ||
                           !int.TryParse(tempChannelNoParam.Value, out tempChannelNoValue))
                    {
                        // An unparsable board or channel number counts as non-empty.
                        return true;
                    }

                    // The board number is matched against the sub-table index and the channel
                    // against the row index; for example, a map of {2: {4}} makes board "2",
                    // channel "4" an empty row, while board "2", channel "5" returns true.
                    if (subfavouriteFolderGroupIds.ContainsKey(tempBoardNoValue) && 
                                subfavouriteFolderGroupIds[tempBoardNoValue].Contains(tempChannelNoValue))
                    {
                        continue;
                    }

                    return true;
                }
                else if ("1" == tempTypeParam.Value)
                {
                    ParamBase tempBoardNoParam = row.GetParamByParamId(favouriteFolderBoardNoParamId);
                    // A type "1" row is skipped as empty when its board number equals 0xFF,
                    // which is compared as the string "255".
                    if (tempBoardNoParam.Value == 0xFF.ToString())
                    {
                        continue;
                    }

                    return true;
                }

                // Any type other than "0" or "1" counts as non-empty.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps each sub-table index in the 2D table of the passivity Index 0 block to the set of
        /// row indexes whose board value is one of the two empty markers; an absent config or table
        /// gives an empty map.
        /// </summary>
        private Dictionary<int, SortedSet<int>> GetSubgroupNoneGroupIndexs(ComplexLink relation, TemplateBase template)
        {
            Dictionary<int, SortedSet<int>> subfavouriteFolderGroupIds = new Dictionary<int, SortedSet<int>>();
            PassivityParam passBoardNoParamConfig = relation.PassivityParamCollection.Find(e => (e.Index == 0) );
            if (null == passBoardNoParamConfig)
            {
                return subfavouriteFolderGroupIds;
            }

            BlockData boardNoBlkData = BlockDataFactory.Instance.FindBlockData(passBoardNoParamConfig.BlockId, template);
            if ((null == boardNoBlkData) || (null == boardNoBlkData.Table2D) || (null == boardNoBlkData.Table2D.TableParams))
            {
                return subfavouriteFolderGroupIds;
            }

            // The markers are compared as decimal strings, "254" and "9".
            string nullBoardNo = 0xFE.ToString();
            string defaultBoardNo = 0x09.ToString();
            
            // 遍历收藏夹所有组
            for (int groupIndex = 0; groupIndex < boardNoBlkData.Table2D.TableParams.Count; groupIndex++)
            {
                TableParam groupTable = boardNoBlkData.Table2D.TableParams[groupIndex];
                if (null == groupTable.RowParams)
                {
                    continue;
                }

                // 遍历收藏夹子组所有行
                for (int rowIndex = 0; rowIndex < groupTable.RowParams.Count; rowIndex ++)
                {
                    ParamBase tempBoardParam = groupTable.RowParams[rowIndex].GetParamByParamId(passBoardNoParamConfig.ParamId);
                    if (null == tempBoardParam)
                    {
                        continue;
                    }

                    if ((tempBoardParam.Value != nullBoardNo) && (tempBoardParam.Value != defaultBoardNo))
                    {
                        continue;
                    }

                    // Only groups with at least one marked row get a key, so the caller's
                    // ContainsKey also filters out groups.
                    if (! subfavouriteFolderGroupIds.ContainsKey(groupIndex))
                    {
                        subfavouriteFolderGroupIds.Add(groupIndex, new SortedSet<int>());
                    }
                    if (! subfavouriteFolderGroupIds[groupIndex].Contains(rowIndex))
                    {
                        subfavouriteFolderGroupIds[groupIndex].Add(rowIndex);
                    }
                }
            }

            return subfavouriteFolderGroupIds;
        }

        /// <summary>
        /// Returns false without inserting anything when a batch delete's index count and row count
        /// differ.
        /// </summary>
        private bool RestoreDeletedRows(BaseSourceArgs args)
        {
            TableParam favouriteFolderTable = null;
            // Sorting by index puts lower positions back first, so each later insert lands at its
            // original position; deleted indexes 5 and 2 are inserted at 2, then at 5.
            SortedDictionary<int, RowItemParam> deletedRows = new SortedDictionary<int, RowItemParam>();
            if (UpdateSource.DeleteRow == args.Source)
            {
                DeleteRowArgs argsDelRows = args as DeleteRowArgs;
                favouriteFolderTable = argsDelRows.CurrentTable;
                deletedRows.Add(argsDelRows.DeletedIndex, argsDelRows.DeletedRow);
            }
            else if (UpdateSource.BatchDeleteRow == args.Source)
            {
                BatchDeleteRowArgs argsDelRows = args as BatchDeleteRowArgs;
                if (argsDelRows.DeletedIndexs.Count != argsDelRows.DeletedRows.Count)
                {
                    return false;
                }

                favouriteFolderTable = argsDelRows.CurrentTable;
                
                List<int> deletedIndexs = argsDelRows.DeletedIndexs.ToList();
                List<RowItemParam> row = argsDelRows.DeletedRows.ToList();
                for (int i = 0; i < argsDelRows.DeletedIndexs.Count; i ++)
                {
                    // Indexes and rows are paired by their position in the two lists.
                    deletedRows.Add(deletedIndexs[i], row[i]);
                }
            }
            
            foreach (var e in deletedRows)
            {
                favouriteFolderTable.RowParams.Insert(e.Key, e.Value);
            }

            return true;
        }
    }
}
