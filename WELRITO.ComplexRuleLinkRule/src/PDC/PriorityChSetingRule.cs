/*
 * Keeps a priority-channel setting in step with the priority-channel value it is paired with,
 * across every table of a two-dimensional block. The relation supplies two initiative/passivity
 * pairs, index 0 and index 1, and each pair names a source parameter and a setting parameter in
 * the same table's attached data. With no event args, every table and the attached-data template
 * are recomputed. A value change recomputes only the table holding the changed parameter, and row
 * deletions reset a setting to "0" when its channel no longer appears in the table's rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    public class PriorityChSetingRule : ComlpexRuleBase
    {
        #region ---coverride---
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        public override int GetLinkType()
        {
            return 9003;
        }
        #endregion

        #region ---override---
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if(relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }
            // ip0 drives pp0 and ip1 drives pp1, but only ip0's block id is used to find the block
            // for both pairs.
            InitiativeParam ip0 = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0);
            InitiativeParam ip1 = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1);

            PassivityParam pp0 = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0);
            PassivityParam pp1 = relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1);

            if(ip0 == null || ip1 == null || pp0 == null || pp1 == null)
            {
                return null;
            }

            BlockData PrioChSetingBlock = BlockDataFactory.Instance.FindBlockData(ip0.BlockId, template, false);
            // A block without a 2D table, or one with no tables, leaves nothing to sync.
            if(PrioChSetingBlock == null || PrioChSetingBlock.Table2D == null || !PrioChSetingBlock.Table2D.TableParams.Any())
            {
                return null;
            }

            // Null args means a full pass rather than a reaction to one event.
            if(args == null)
            {
                // Only the index 1 pair is synced on the template; both pairs are synced per table
                // below.
                UpdateData(PrioChSetingBlock.Table2D.AttachDataTemplate, ip1.ParamId, pp1.ParamId);
                foreach (TableParam table in PrioChSetingBlock.Table2D.TableParams)
                {
                    UpdateData(table.AttachedData, ip0.ParamId, pp0.ParamId);
                    UpdateData(table.AttachedData, ip1.ParamId, pp1.ParamId);
                }
            }
            else if (args is ValueChangedArgs)
            {
                var e = args as ValueChangedArgs;
                // Only the table whose attached data holds the changed parameter, matched by
                // UniqueId, is recomputed.
                var PrioChTable = GetTableParam(PrioChSetingBlock, (args as ValueChangedArgs).CurrentParamBase);
                if (PrioChTable != null)
                {
                    // Only the pair whose source parameter changed is recomputed; other changes in
                    // the table do nothing.
                    if (e.CurrentParamBase.Id == ip0.ParamId)
                    {
                        UpdateData(PrioChTable.AttachedData, ip0.ParamId, pp0.ParamId);
                    }

                    if (e.CurrentParamBase.Id == ip1.ParamId)
                    {
                        UpdateData(PrioChTable.AttachedData, ip1.ParamId, pp1.ParamId);
                    }

                }
            }
            else if(args is DeleteRowArgs)
            {
                var e = args as DeleteRowArgs;
                // If the deleted row came from ip0's own block, only the event's table is
                // rechecked; a deletion in any other block rechecks every table of the priority
                // block.
                if (e.GetBlockId() == ip0.BlockId)
                {
                    UpdateDataWhenDeleteRow(e.CurrentTable, ip0.ParamId, pp0.ParamId);
                    UpdateDataWhenDeleteRow(e.CurrentTable, ip1.ParamId, pp1.ParamId);
                }
                else
                {
                    UpdateDataWhenDeleteRow(PrioChSetingBlock.Table2D, ip0.ParamId, pp0.ParamId);
                    UpdateDataWhenDeleteRow(PrioChSetingBlock.Table2D, ip1.ParamId, pp1.ParamId);

                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var e = args as BatchDeleteRowArgs;
                if (e.GetBlockId() == ip0.BlockId)
                {
                    UpdateDataWhenDeleteRow(e.CurrentTable, ip0.ParamId, pp0.ParamId);
                    UpdateDataWhenDeleteRow(e.CurrentTable, ip1.ParamId, pp1.ParamId);
                }
                else
                {
                    UpdateDataWhenDeleteRow(PrioChSetingBlock.Table2D, ip0.ParamId, pp0.ParamId);
                    UpdateDataWhenDeleteRow(PrioChSetingBlock.Table2D, ip1.ParamId, pp1.ParamId);

                }
            }

            return null;
        }
        
        /// <summary>
        /// Resets the setting to "0" when the priority channel is neither the int.MaxValue string
        /// nor a channel id found in this table's rows. Example: rows whose first values are "5"
        /// and "7" with a priority channel of "9" give "0"; a priority channel of "7" leaves the
        /// setting unchanged.
        /// </summary>
        private void UpdateDataWhenDeleteRow(TableParam scanListTable, int priorityChParamId, int PrioChSetingParamId)
        {
            ParamBase priorityCh = scanListTable.AttachedData.FirstOrDefault(x => x.Id == priorityChParamId);
            ParamBase prioChSeting = scanListTable.AttachedData.FirstOrDefault(x => x.Id == PrioChSetingParamId);

            var ids = GetChannelIdsInScanList(scanListTable);
            // With null rows, ids is null and any value other than the int.MaxValue string resets
            // the setting.
            if(priorityCh.Value != int.MaxValue.ToString() && (ids == null || !ids.Contains(priorityCh.Value)))
            {
                prioChSeting.Value = "0";
            }
        }

        /// <summary>
        /// Applies the per-table check to each table; a null or empty table list does nothing.
        /// </summary>
        private void UpdateDataWhenDeleteRow(Table2dParam scanListTable2D, int priorityChParamId, int PrioChSetingParamId)
        {
            if(scanListTable2D == null || scanListTable2D.TableParams == null || !scanListTable2D.TableParams.Any())
            {
                return;
            }

            foreach(TableParam tp in scanListTable2D.TableParams)
            {
                UpdateDataWhenDeleteRow(tp, priorityChParamId, PrioChSetingParamId);
            }
        }

        /// <summary>
        /// Treats the first parameter of each row as that row's channel id, in row order; returns
        /// null, not an empty list, when rows are null.
        /// </summary>
        private List<string> GetChannelIdsInScanList(TableParam scanListTable)
        {
            if(scanListTable.RowParams == null)
            {
                return null;
            }
            List<string> ret = new List<string>();
            foreach(RowItemParam rp in scanListTable.RowParams)
            {
                ret.Add(rp.GetParamList().FirstOrDefault().Value);
            }
            return ret;
        }

        /// <summary>
        /// Maps the priority channel to the setting: "0" gives "0", "2147483647" (int.MaxValue)
        /// gives "1", and any other value, such as "12", gives "2". The checks run in that order
        /// and each returns early.
        /// </summary>
        private void UpdateData(List<ParamBase> attachedData, int priorityChParamId, int PrioChSetingParamId)
        {
            var priorityCh = attachedData.FirstOrDefault(x => x.Id == priorityChParamId);
            var PrioChSeting = attachedData.FirstOrDefault(x => x.Id == PrioChSetingParamId);

            if(priorityCh.Value == "0")
            {
                PrioChSeting.Value = "0";
                return;
            }
            if(priorityCh.Value == int.MaxValue.ToString())
            {
                PrioChSeting.Value = "1";
                return;
            }
            
            PrioChSeting.Value = "2";
        }

        /// <summary>
        /// Linear search of every table's attached data for the same UniqueId; returns the first
        /// matching table, or null if none matches or the block has no 2D table.
        /// </summary>
        private TableParam GetTableParam(BlockData scanListBlock, ParamBase pb)
        {
            if (scanListBlock.Table2D == null)
            {
                return null;
            }

            foreach (TableParam tp in scanListBlock.Table2D.TableParams)
            {
                foreach (ParamBase temppb in tp.AttachedData)
                {
                    if (temppb.UniqueId == pb.UniqueId)
                    {
                        return tp;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
