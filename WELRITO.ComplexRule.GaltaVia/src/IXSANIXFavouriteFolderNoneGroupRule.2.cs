using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 15.1	If some Channels of the Universal User Interface are set with the Directory Number or Hunt Group Index, 
    /// then a Channel with Timer Class = 0 shall be selected displayed on Favorite Folder of the Windows Radio screen;
    /// 
    /// 15.2	If some Channels of the Trunk Group are set with the Directory Number or Subgroup, 
    /// then a Channel with Timer Class = 0 shall be selected displayed on Favorite Folder of the Windows Radio screen.
    /// 
    /// 15.3	At least One Directory Number or Hunt Group Index or Subgroup shall be Configured for each Channel with Timer Class = 0 in Favorite Folder.
    /// 
    /// 
    /// Favourite Folder None Group Checking Rule for
    /// 15.1	If some Channels of the Universal User Interface are set with the Directory Number or Hunt Group Index, then a Channel with Timer Class = 0 shall be selected displayed on Favorite Folder of the Windows Radio screen; 
    /// 15.2	If some Channels of the Trunk Group are set with the Directory Number or Subgroup, then a Channel with Timer Class = 0 shall be selected displayed on Favorite Folder of the Windows Radio screen; 
    /// 15.3	At least One Directory Number or Hunt Group Index or Subgroup shall be Configured for each Channel with Timer Class = 0 in Favorite Folder.
    /// </summary>
    class IXSANIXFavouriteFolderNoneGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CPS;
        }

        public override int GetLinkType()
        {
            return 2086;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            #region Check Condition
            // Only single-row and batch deletions are checked. Every other update source is left
            // alone.
            if (args == null || (args.Source != UpdateSource.TableRowDelete && args.Source != UpdateSource.TableBatchRowDelete))
            {
                return null;
            }
            TableParam table = null;
            if (UpdateSource.TableRowDelete == args.Source)
            {
                // The cast assumes TableRowDelete always arrives as DeleteRowArgs. Any other type
                // gives null and throws when CurrentTable is read.
                table = (args as DeleteRowArgs).CurrentTable;
            }
            else if (UpdateSource.TableBatchRowDelete == args.Source)
            {
                table = (args as BatchDeleteRowArgs).CurrentTable;
            }
            #endregion
            // A true result means some remaining row is not empty, so the deletion stands.
            if (ExistsNoNoneGroupOrNoNoneChannel(relation, table, template))
            {
                return null;
            }
            // MessageTypeEnum.Ignore is used here. The rows are restored after the warning
            // whatever the handler does.
            MessageEventArgs msgEventArgs = new MessageEventArgs(LanguagePackage.FindKey("KeepAtLeastOneNoNoneGroupOrNoNoneChannel"), MessageTypeEnum.Ignore);
            base.OnMessageHandler(msgEventArgs);
            RestoreDeletedRows(args);
            // Null is returned on every path, so this rule never hands back changed parameters.
            // Its only effects are the warning and the restored rows.
            return null;
        }

        private bool ExistsNoNoneGroupOrNoNoneChannel(ComplexLink relation, TableParam favouriteFolderTable, TemplateBase template)
        {
            #region Get ParamId
            int timerClassId = relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId;
            int activeTypeId = relation.PassivityParamCollection.Find(e => e.Index == 1).ParamId;
            int chanNoId = relation.PassivityParamCollection.Find(e => e.Index == 2).ParamId;
            #endregion
            Dictionary<int, SortedSet<int>> nonSubgroupAll = null;
            // The first row that is not empty (no none group or none channel) ends the scan with
            // true; false means every remaining row is empty.
            foreach (RowItemParam row in favouriteFolderTable.RowParams)
            {
                ParamBase timerClassParam = row.GetParamByParamId(timerClassId);
                // A timer class 0 row is empty only if its active type names a table in the
                // passivity block and its channel number names a row there marked "254" or "9".
                // Any other value counts as not empty.
                if (timerClassParam.Value == "0")
                {
                    if (nonSubgroupAll == null)
                    {
                        // The block scan is lazy. It runs at most once, and only when a timer
                        // class 0 row exists.
                        nonSubgroupAll = GetSubgroupNoneGroupIndexs(relation, template);
                    }
                    // An empty map means no table holds a "254" or "9" row, so the row is not empty.
                    if (!nonSubgroupAll.Any())
                    {
                        return true;
                    }
                    ParamBase activeTypeParam = row.GetParamByParamId(activeTypeId);
                    ParamBase chanNoParam = row.GetParamByParamId(chanNoId);
                    int activeTypeValue = 0;
                    int chanNoValue  =0;
                    // A value that is not numeric cannot name a table or row, so the row is not empty.
                    if (!int.TryParse(activeTypeParam.Value, out activeTypeValue) || !int.TryParse(chanNoParam.Value, out chanNoValue))
                    {
                        return true;
                    }
                    if (nonSubgroupAll.ContainsKey(activeTypeValue) && nonSubgroupAll[activeTypeValue].Contains(chanNoValue))
                    {
                        continue;
                    }
                    return true;
                }
                else if (timerClassParam.Value == "1")
                {
                    ParamBase activeTypeParam = row.GetParamByParamId(activeTypeId);
                    // A timer class 1 row is empty when its active type is "255".
                    if (activeTypeParam.Value == "255")
                    {
                        continue;
                    }
                    return true;
                }
                // Timer class values other than "0" or "1" count as not empty.
                return true;
            }
            // Reached only when every row is empty, including when the table has no rows.
            return false;
        }

        /// <summary>
        /// Maps table position i within Table2D to the row positions j whose passivity value is
        /// "254" or "9". For example, {0: {2, 5}} means table 0, rows 2 and 5. Tables with no such
        /// row get no key.
        /// </summary>
        private Dictionary<int, SortedSet<int>> GetSubgroupNoneGroupIndexs(ComplexLink relation, TemplateBase template)
        {
            Dictionary<int, SortedSet<int>> subgroups = new Dictionary<int, SortedSet<int>>();
            PassivityParam passivity = relation.PassivityParamCollection.Find(e => e.Index == 0);
            // Without an Index 0 passivity parameter the result is empty, and the caller treats
            // that as failing.
            if (passivity == null)
            {
                return subgroups;
            }
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(passivity.BlockId, template, false);
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
            {
                return subgroups;
            }
            string notNoneGroup = 254.ToString();
            string switchTestGroup = 9.ToString();
            for (int i = 0; i < blockData.Table2D.TableParams.Count; i++)
            {
                TableParam table = blockData.Table2D.TableParams[i];
                if (table.RowParams == null)
                {
                    continue;
                }
                for (int j = 0; j < table.RowParams.Count; j++)
                {
                    ParamBase param = table.RowParams[j].GetParamByParamId(passivity.ParamId);
                    if (param == null)
                    {
                        continue;
                    }
                    if (param.Value != notNoneGroup && param.Value != switchTestGroup)
                    {
                        continue;
                    }
                    if (!subgroups.ContainsKey(i))
                    {
                        subgroups.Add(i, new SortedSet<int>() );
                    }
                    if (!subgroups[i].Contains(j))
                    {
                        subgroups[i].Add(j);
                    }
                }
            }
            return subgroups;
        }

        private bool RestoreDeletedRows(BaseSourceArgs args)
        {
            #region
            TableParam table = null;
            SortedDictionary<int, RowItemParam> deletedRows = new SortedDictionary<int, RowItemParam>();
            if (UpdateSource.TableRowDelete == args.Source)
            {
                DeleteRowArgs rowDeletedArgs = args as DeleteRowArgs;
                table = rowDeletedArgs.CurrentTable;
                deletedRows.Add(rowDeletedArgs.DeletedIndex, rowDeletedArgs.DeletedRow);
            }
            else if (UpdateSource.TableBatchRowDelete == args.Source)
            {
                BatchDeleteRowArgs batchRowDeletedArgs = args as BatchDeleteRowArgs;
                // If the index and row counts differ, no pairing can be trusted. Nothing is
                // restored and false is returned, but the warning has already been shown.
                if (batchRowDeletedArgs.DeletedIndexs.Count != batchRowDeletedArgs.DeletedRows.Count)
                {
                    return false;
                }
                table = batchRowDeletedArgs.CurrentTable;
                List<int> indexs = batchRowDeletedArgs.DeletedIndexs.ToList();
                List<RowItemParam> deletedRowsList = batchRowDeletedArgs.DeletedRows.ToList();
                for (int i = 0; i < batchRowDeletedArgs.DeletedIndexs.Count; i++)
                {
                    // Duplicate indexes make SortedDictionary.Add throw, so each deleted index
                    // must be distinct.
                    deletedRows.Add(indexs[i], deletedRowsList[i]);
                }
            }
            #endregion
            // Rows go back in ascending index order, the order SortedDictionary enumerates. Each
            // stored index is the row's position before deletion, so inserting lowest first
            // rebuilds the layout: deleted indexes 1 and 3 go back as 1 and then 3, and the row at
            // 3 lands after the one just reinserted at 1.
            foreach (KeyValuePair<int, RowItemParam> pair in deletedRows)
            {
                table.RowParams.Insert(pair.Key, pair.Value);
            }
            return true;
        }
    }
}
